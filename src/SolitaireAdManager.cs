/*
 * Drives MoPub banner, interstitial and rewarded-video ads and turns what happens to each ad into
 * a game action: continuing a deal, replaying a challenge or granting coins. init picks phone or
 * tablet unit ids, subscribes to the SDK callbacks and preloads the units, so it has to run before
 * any show call. Load and fail callbacks set per-unit ready flags. The show methods use up a flag,
 * raise the adShield and start a 5-second LeanTween fallback (closeTimer) for when the SDK never
 * reports a close. The SDK callbacks and these fallbacks both check doShowIntersitial and
 * doShowVideo, so whichever runs later skips the work the earlier one has done.
 */
using System;
using System.Collections.Generic;
using GameAnalyticsSDK;
using com.velvovik.soliatire;
using com.velvovik.solitaire;
using com.velvovik.solitaire.data.state;
using QuameVio.PandaPop.GS2;
using UnityEngine;



public class SolitaireAdManager
{
	private static SolitaireAdManager _instance;

	public SolitaireAdManager()
	{

	}

	/// <summary>
	/// Creates the shared instance on first read. Every caller that uses this property shares the
	/// flags and the timer below.
	/// </summary>
	public static SolitaireAdManager instance
	{
		get
		{
			if (_instance == null) {
				_instance = new SolitaireAdManager ();
			}
			return _instance;
		}
	}

	/// <summary>
	/// The unit ids stay null until init assigns them.
	/// </summary>
	public string bannerAdUnit;

	public string interstitialAdUnit;

	public string nativeAdUnit;

	public string rewardAdUnit;
	public string rewardAdCoinsUnit;
	public string rewardAdReplayUnit;
	public string reward4XUnit;

	public bool bannerAdReady;

	public bool interstitialReady;

	/// <summary>
	/// There is one ready flag per rewarded unit. videoRewardLoaded sets it, and videoRewardFailed
	/// or showVideoAd clears it, so true means a loaded ad that has not been used yet.
	/// </summary>
	public bool videoAdReadyChallenge;
	public bool videoAdReady4x;
	public bool videoAdReadyCoins;
	/// <summary>
	/// showVideoAd resets this to false, onRewardedVideoReceivedRewardEvent sets it, and
	/// onRewardedVideoClosedEvent reads it to decide whether to pay out.
	/// </summary>
	public bool shouldReward;

	/// <summary>
	/// Epoch seconds before which showInterstitial refuses to show. It starts at 0, so the first
	/// interstitial is never held back. displayVideoAd sets it: with interstitialDelay 60 and a
	/// video at t=1000, interstitials are refused until t=1060.
	/// </summary>
	public int adDelay;

    /// <summary>
    /// showVideoAd captures these, and processReward reads them when the video closes.
    /// </summary>
    private bool isChallengeReplay;
    private int coinBonusAmount;
	/// <summary>
	/// The rewarded unit last chosen by showVideoAd. It is requested again after its video closes.
	/// </summary>
	public string playedAdUnit;

	/// <summary>
	/// These are set while an interstitial or a video is showing and cleared by whichever close
	/// path runs first.
	/// </summary>
	private bool doShowIntersitial;
	private bool doShowVideo;

	/// <summary>
	/// Used as item_id in the reward analytics sent by processReward.
	/// </summary>
	private string adReason;

	/// <summary>
	/// The 5-second fallback started by displayInterstitial or displayVideoAd. The close handlers
	/// cancel it.
	/// </summary>
	private LTDescr closeTimer;

	/// <summary>
	/// Shows the banner again, using the current AdConfig visibility, but only for users who get
	/// ads.
	/// </summary>
	public void regainFocus()
	{
		if (UserState.showAds)
		{
			MoPub.showBanner (bannerAdUnit, AdConfig.showBanners);
		}
	}

	public void updateBanners(){
		Debug.Log ("Show Banners: " + AdConfig.showBanners);
		if (UserState.showAds)
		{
			MoPub.showBanner (bannerAdUnit, AdConfig.showBanners);
		}
	}

	public void DisableStaticBanners(){
		MoPub.destroyBanner(bannerAdUnit);
	}

	//Setup
	public void init ()
	{
		// Phone and tablet devices use separate sets of ad units.
		if (Utils.isPhone) {
			bannerAdUnit = "PHONE_BANNER_AD_UNIT_ID";
			interstitialAdUnit = "PHONE_INTERSTITIAL_AD_UNIT_ID";
			nativeAdUnit = "PHONE_NATIVE_AD_UNIT_ID";
			rewardAdUnit = "PHONE_REWARD_AD_UNIT_ID";
			rewardAdCoinsUnit = "PHONE_REWARD_COINS_AD_UNIT_ID";
			rewardAdReplayUnit = "PHONE_REWARD_REPLAY_AD_UNIT_ID";
			reward4XUnit = "PHONE_REWARD_4X_AD_UNIT_ID";
		} else {
			bannerAdUnit = "TABLET_BANNER_AD_UNIT_ID";
			interstitialAdUnit = "TABLET_INTERSTITIAL_AD_UNIT_ID";
			nativeAdUnit = "TABLET_NATIVE_AD_UNIT_ID";
			rewardAdUnit = "TABLET_REWARD_AD_UNIT_ID";
			rewardAdCoinsUnit = "TABLET_REWARD_COINS_AD_UNIT_ID";
			rewardAdReplayUnit = "TABLET_REWARD_REPLAY_AD_UNIT_ID";
			reward4XUnit = "TABLET_REWARD_4X_AD_UNIT_ID";
		}

		// init must run only once. A second call adds these handlers again, and each SDK event
		// would then run them twice.
		MoPubManager.onAdLoadedEvent += onAdLoadedEvent;
		MoPubManager.onAdFailedEvent += onAdFailedEvent;
		MoPubManager.onInterstitialLoadedEvent += onInterstitialLoaded;
		MoPubManager.onInterstitialExpiredEvent += onInterstitialExpiredEvent;
		MoPubManager.onInterstitialFailedEvent += onInterstitialFailedEvent;
		MoPubManager.onInterstitialDismissedEvent += onInterstitialDismissedEvent;
		MoPubManager.onRewardedVideoLoadedEvent += videoRewardLoaded;
		MoPubManager.onRewardedVideoFailedEvent += videoRewardFailed;
		MoPubManager.onRewardedVideoReceivedRewardEvent += onRewardedVideoReceivedRewardEvent;
		MoPubManager.onRewardedVideoClosedEvent += onRewardedVideoClosedEvent;

		MoPub.initializeRewardedVideo ();
		MoPub.loadBannerPluginsForAdUnits (new string[] {
			bannerAdUnit
		});	
		MoPub.loadInterstitialPluginsForAdUnits (new string[] {
			interstitialAdUnit
		});
		MoPub.loadRewardedVideoPluginsForAdUnits (new string[] {
			rewardAdUnit,rewardAdCoinsUnit,rewardAdReplayUnit,reward4XUnit
		});
		// The banner is only created for users who get ads. The interstitial below is requested
		// whether or not ads are on, unlike in requestInterstitial.
		if (UserState.showAds) {
			MoPub.createBanner (bannerAdUnit, MoPubAdPosition.TopCenter);
		}
		MoPub.requestInterstitialAd(interstitialAdUnit,string.Empty);
		// The three rewarded units that showVideoAd can pick are preloaded here, so their ready
		// flags can be set before first use.
		MoPub.requestRewardedVideo(rewardAdReplayUnit,null,null,99999.0,99999.0);
		MoPub.requestRewardedVideo(rewardAdCoinsUnit,null,null,99999.0,99999.0);
		MoPub.requestRewardedVideo(reward4XUnit,null,null,99999.0,99999.0);

		AppOnboard.Instance.OnExperienceBegan += AppOnboardBegan;
		AppOnboard.Instance.OnExperienceCompleted += AppOnboardCompleted;
	}

	public void onAdLoadedEvent ()
	{
		bannerAdReady = true;
		Facebook.Unity.FB.LogAppEvent("showBanner", null, null);
	}

	public void onAdFailedEvent ()
	{
		bannerAdReady = false;
	}

	//Interstitial
	public void requestInterstitial ()
	{
		if (UserState.showAds) {
			MoPub.requestInterstitialAd(interstitialAdUnit,string.Empty);
		}
	}

	/// <summary>
	/// Returns true only when an interstitial was started. It returns false inside the adDelay
	/// window, when AdConfig turns interstitials off, or when none is loaded.
	/// </summary>
	public bool showInterstitial(string reason)
	{
		int now = DateTime.UtcNow.ToEpochSeconds();
		if (now < adDelay)
		{
			return false;
		}

		Debug.Log ("Show Interstitial: " + interstitialReady);

		if (AdConfig.showInterstitials && interstitialReady) {
			// The ready flag is used up at once, so a second call before the next load returns
			// false.
			interstitialReady = false;
			Dictionary<string, object> itemDictionary = new Dictionary<string, object> ();
			itemDictionary ["item_id"] = reason + " Insterstital";
			itemDictionary ["event_unix_tm"] = DateTime.UtcNow.ToEpochSeconds();
			itemDictionary ["round_id"] = UserState.gamesPlayed;

			SolitaireClient.instance.TrackEvent ("APP_ITEM_CLICKED", itemDictionary);

			Facebook.Unity.FB.LogAppEvent("ShowInterstial", null, itemDictionary);

			MainGame.instance.adShield.SetActive (true);
			// The shield goes up first, and the ad is displayed 0.1 s later.
			LeanTween.delayedCall (0.1f, displayInterstitial);

			return true;
		} else {
			Debug.Log ("Show Interstitial: failed"	);
		}

		return false;
	}

	public void displayInterstitial()
	{
		Debug.Log ("Interstitial Ad");
		doShowIntersitial = true;
		MoPub.showInterstitialAd (interstitialAdUnit);
		// If the SDK reports nothing within 5 s, MainGame.closeInterstitialShield runs on
		// MainGame's gameObject.
		closeTimer = LeanTween.delayedCall(MainGame.instance.gameObject, 5.0f, MainGame.instance.closeInterstitialShield);
	}

	/// <summary>
	/// Only acts while a fallback timer is recorded, and clears that record. A pending video is
	/// finished through the close handler; otherwise the held deal goes ahead.
	/// </summary>
	public void closeInterstitialShield()
	{
		if (closeTimer != null) {
			MainGame.instance.adShield.SetActive (false);
			LeanTween.cancel (closeTimer.id);
			closeTimer = null;
			if (doShowVideo) {
				onRewardedVideoClosedEvent ();
				doShowVideo = false;
			} else {
				MainGame.instance.processDeal ();
				doShowIntersitial = false;
			}
		}
	}

	//Interstitial
	public void onInterstitialLoaded()
	{
		Debug.Log ("onInterstitialLoaded");
		interstitialReady = true;
	}

	public void onInterstitialExpiredEvent()
	{
		Debug.Log ("onInterstitialExpiredEvent");
		interstitialReady = false;
		// The expired ad is replaced with a fresh request.
		MoPub.requestInterstitialAd(interstitialAdUnit,string.Empty);
	}

	/// <summary>
	/// The deal still goes ahead when a pending interstitial fails to show, and the shield is
	/// always lowered.
	/// </summary>
	public void onInterstitialFailedEvent()
	{
		Debug.Log ("onInterstitialFailedEvent");

		if (closeTimer != null) {
			LeanTween.cancel (closeTimer.id);
		}

		interstitialReady = false;
		MoPub.requestInterstitialAd(interstitialAdUnit,string.Empty);
		if (doShowIntersitial) {
			MainGame.instance.processDeal ();
			doShowIntersitial = false;
		}
		MainGame.instance.adShield.SetActive (false);
	}

	/// <summary>
	/// Cancels the fallback and requests the next interstitial before continuing the deal.
	/// </summary>
	public void onInterstitialDismissedEvent(){
		Debug.Log ("onInterstitialDismissedEvent");

		if (closeTimer != null) {
			LeanTween.cancel (closeTimer.id);
		}

		MoPub.requestInterstitialAd(interstitialAdUnit,string.Empty);
		// The deal continues only if the fallback timer has not already dealt it.
		if (doShowIntersitial)
			MainGame.instance.processDeal ();
		doShowIntersitial = false;
		MainGame.instance.adShield.SetActive (false);
	}

	//Video Ads
	public void requestVideoAd(string source){
		if (source == "challenge" ) {
			MoPub.requestRewardedVideo (rewardAdReplayUnit, null, null, 99999.0, 99999.0);
		} 
		if (source == "profile") {
			MoPub.requestRewardedVideo (rewardAdCoinsUnit, null, null, 99999.0, 99999.0);
		}
		if (source == "winning") {
			MoPub.requestRewardedVideo (reward4XUnit, null, null, 99999.0, 99999.0);
		}
	}

	/// <summary>
	/// Analytics are logged even when AdConfig turns videos off. In that case nothing else happens:
	/// no shield, no ad and no reward.
	/// </summary>
	public void showVideoAd(string reason, bool challengeReplay = false, int coinBonus = 0)
	{
		Debug.Log ("Show Video Ad");

		isChallengeReplay = challengeReplay;
        coinBonusAmount = coinBonus;

		shouldReward = false;

		Dictionary<string, object> itemDictionary = new Dictionary<string, object> ();
		itemDictionary ["item_id"] = adReason = reason;
		itemDictionary ["event_unix_tm"] = DateTime.UtcNow.ToEpochSeconds();
		itemDictionary ["round_id"] = UserState.gamesPlayed;
		SolitaireClient.instance.TrackEvent ("APP_ITEM_CLICKED", itemDictionary);

		Facebook.Unity.FB.LogAppEvent("ShowVideo", null, itemDictionary);

		if (AdConfig.showVideos) {
			MainGame.instance.adShield.SetActive (true);
			bool isReady = false;
			// A challenge replay takes priority. Otherwise a nonzero coinBonus picks the 4x unit;
			// for example showVideoAd("x", false, 50) plays the 4x unit and later grants 50, while
			// showVideoAd("x") plays the coins unit.
			if (isChallengeReplay) {
				isReady = videoAdReadyChallenge;
				playedAdUnit = rewardAdReplayUnit;
				videoAdReadyChallenge = false;
			} else if (coinBonusAmount != 0) {
				isReady = videoAdReady4x;
				playedAdUnit = reward4XUnit;
				videoAdReady4x = false;
			} else {
				isReady = videoAdReadyCoins;
				playedAdUnit = rewardAdCoinsUnit;
				videoAdReadyCoins = false;
			}

			// With no loaded ad, a challenge replay still pays out, but a coin video pays nothing.
			// doShowVideo is set first so the close handler does not return early.
			if (!isReady) {
				Debug.Log ("No Ad");

				doShowVideo = true;
				if (isChallengeReplay) {
					onRewardedVideoReceivedRewardEvent (true);
				} else {
					onRewardedVideoReceivedRewardEvent (false);
				}
				onRewardedVideoClosedEvent ();
			} else {
				LeanTween.delayedCall (0.1f, displayVideoAd);
			}
		}
	}

	public void displayVideoAd()
	{
		Debug.Log ("playing Video Ad");
		doShowVideo = true;
		// closeVideoAdShield runs if the SDK has not closed the video within 5 s.
		closeTimer = LeanTween.delayedCall(MainGame.instance.gameObject, 5.0f, MainGame.instance.closeVideoAdShield);
		InterstitialCompatibilityPlugin.InterstitialCompat();
		MoPub.showRewardedVideo (playedAdUnit);
		// Holds back interstitials for AdConfig.interstitialDelay seconds after each video.
		adDelay = DateTime.UtcNow.AddSeconds(AdConfig.interstitialDelay).ToEpochSeconds();
		AchievementManager.instance.viewAdvert();
	}

	/// <summary>
	/// Lowers the shield and drops the timer. Only a challenge replay is forced through as rewarded
	/// and closed here; for a coin video, doShowVideo stays set and the SDK's close event still
	/// decides.
	/// </summary>
	public void closeVideoAdShield()
	{
		MainGame.instance.adShield.SetActive (false);
		if (closeTimer != null) {
			LeanTween.cancel (closeTimer.id);
			closeTimer = null;
		}
		if (isChallengeReplay) {
			onRewardedVideoReceivedRewardEvent (true);
			onRewardedVideoClosedEvent ();
		}
	}

	public void onRewardedVideoReceivedRewardEvent(bool rewarded = true)
	{
		Debug.Log ("onRewardedVideoReceivedRewardEvent: " + rewarded);
		shouldReward = rewarded;
	}

	public void onRewardedVideoClosedEvent()
	{
		Debug.Log ("onRewardedVideoClosedEvent: " + shouldReward);

		// The SDK's close of a video that the fallback timer has already closed changes nothing.
		if (!doShowVideo)
			return;
		// Clears the fallback, so that it cannot later fire for a video that has already closed.
		if (closeTimer != null) {
			LeanTween.cancel (closeTimer.id);
			closeTimer = null;
		}
		MainGame.instance.adShield.SetActive (false);
		doShowVideo = false;
        // A reward comes first. An unrewarded challenge reopens the daily challenge, and otherwise
        // a deal held by an interstitial is continued.
        if (shouldReward) {
			processReward ();
		} else if (isChallengeReplay) {
			MainGame.instance.gameBoard.showDailyChallenge (true);
		} else if (doShowIntersitial) {
			Debug.Log ("doShowIntersitial");
			MainGame.instance.processDeal ();
			doShowIntersitial = false;
        }

		MainGame.instance.gameBoard.profilePanel.BindUI ();
		// Requests the played unit again so its ready flag can come back.
		MoPub.requestRewardedVideo(playedAdUnit,null,null,99999.0,99999.0);
	}

	/// <summary>
	/// Coins are checked before replay here, while showVideoAd checks replay first. A negative
	/// coinBonus picks the 4x unit there but falls through to the fixed CoinRewardsConfig.adReward
	/// here.
	/// </summary>
	void processReward()
	{
		Debug.Log ("processReward");
		if (coinBonusAmount > 0) {
			Debug.Log ("onRewardedVideoReceivedRewardEvent: Coins");

			Dictionary<string, object> itemDictionary = new Dictionary<string, object> ();
			itemDictionary ["item_id"] = adReason;
			itemDictionary ["event_unix_tm"] = DateTime.UtcNow.ToEpochSeconds();
			itemDictionary ["round_id"] = UserState.gamesPlayed;
			itemDictionary ["amount"] = coinBonusAmount;
			itemDictionary ["currency_cd"] = "coins";
			itemDictionary ["completion"] = "success";
			// Logs the balance as it will be after the grant: 200 coins plus a bonus of 50 logs
			// 250. This method does not change UserState.coins itself.
			itemDictionary ["hc_bal"] = UserState.coins + coinBonusAmount;

			Facebook.Unity.FB.LogAppEvent("RewardCoins", null, itemDictionary);

			SolitaireClient.instance.TrackEvent ("GAME_BONUS", itemDictionary);

			GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "coins", coinBonusAmount, "ad", "videoAd");
			MainGame.instance.gameBoard.showCoinGain (coinBonusAmount);
        } else if (isChallengeReplay) {
			Debug.Log ("onRewardedVideoReceivedRewardEvent: challenge");

			Dictionary<string, object> itemDictionary = new Dictionary<string, object> ();
			itemDictionary ["item_id"] = adReason;
			itemDictionary ["event_unix_tm"] = DateTime.UtcNow.ToEpochSeconds();
			itemDictionary ["round_id"] = UserState.gamesPlayed;
			itemDictionary ["amount"] = 1;
			itemDictionary ["currency_cd"] = "replay";
			itemDictionary ["completion"] = "success";

			SolitaireClient.instance.TrackEvent ("GAME_BONUS", itemDictionary);
			Facebook.Unity.FB.LogAppEvent("RewardReplay", null, itemDictionary);

			// A theme challenge restarts with its stored deck, type, theme and id; otherwise the
			// daily challenge deck is replayed.
			if (MainGame.instance.gameData.isThemeChallengeGame) {
				Debug.Log ("onRewardedVideoReceivedRewardEvent: Theme");
				MainGame.instance.newGame (MainGame.instance.gameData.themeChallengeDeck, false, MainGame.instance.gameData.themeChallengeType, true, MainGame.instance.gameData.themeChallengeTheme, MainGame.instance.gameData.themeChallengeID);
			} else {
				Debug.Log ("onRewardedVideoReceivedRewardEvent: Daily");
				MainGame.instance.newGame (DailyChallengeState.deck, false, DailyChallengeState.type);
			}
		} else {
			Debug.Log ("onRewardedVideoReceivedRewardEvent: Coins");

			Dictionary<string, object> itemDictionary = new Dictionary<string, object> ();
			itemDictionary ["item_id"] = adReason;
			itemDictionary ["event_unix_tm"] = DateTime.UtcNow.ToEpochSeconds();
			itemDictionary ["round_id"] = UserState.gamesPlayed;
			itemDictionary ["amount"] = CoinRewardsConfig.adReward;
			itemDictionary ["currency_cd"] = "coins";
			itemDictionary ["completion"] = "success";
			itemDictionary ["hc_bal"] = UserState.coins + CoinRewardsConfig.adReward;

			Facebook.Unity.FB.LogAppEvent("RewardCoins", null, itemDictionary);

			SolitaireClient.instance.TrackEvent ("GAME_BONUS", itemDictionary);
			GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "coins", CoinRewardsConfig.adReward, "ad", "videoAd");
			MainGame.instance.gameBoard.showCoinGain (CoinRewardsConfig.adReward);
		}
	}

	/// <summary>
	/// Unit ids are matched exactly. An unknown id only gets logged.
	/// </summary>
	public void videoRewardLoaded(string adUnitId)
	{
		if (adUnitId == rewardAdCoinsUnit) {
			videoAdReadyCoins = true;
		}

		if (adUnitId == rewardAdReplayUnit) {
			videoAdReadyChallenge = true;
		}

		if (adUnitId == reward4XUnit) {
			videoAdReady4x = true;
		}
		Debug.Log ("videoRewardLoaded: " + adUnitId);
		Debug.Log ("videoAdReadyCoins: " + videoAdReadyCoins);
		Debug.Log ("videoAdReadyChallenge: " + videoAdReadyChallenge);
		Debug.Log ("videoAdReady4x: " + videoAdReady4x);
	}

	/// <summary>
	/// Clears the flag of every unit whose id appears in the message text, so an id contained in
	/// another unit's id also matches that unit's failures. A null message throws.
	/// </summary>
	public void videoRewardFailed(string errorMsg)
	{
		Debug.Log ("videoRewardFailed");
		if (errorMsg.IndexOf(rewardAdCoinsUnit) != -1) {
			videoAdReadyCoins = false;
		}

		if (errorMsg.IndexOf(rewardAdReplayUnit) != -1) {
			videoAdReadyChallenge = false;
		}

		if (errorMsg.IndexOf(reward4XUnit) != -1) {
			videoAdReady4x = false;
		}
	}

	// AppOnboard
	public void AppOnboardBegan(){
		MainGame.instance.adShield.SetActive (true);
	}

	/// <summary>
	/// Grants CoinRewardsConfig.adReward whatever reachedEnd and visitedStore say. The coins go
	/// either through showCoinGain when the profile panel is active or directly into
	/// UserState.coins, never both.
	/// </summary>
	public void AppOnboardCompleted(bool reachedEnd, bool visitedStore){
		MainGame.instance.adShield.SetActive (false);

		Dictionary<string, object> itemDictionary = new Dictionary<string, object> ();
		itemDictionary ["item_id"] = "More Coins";
		itemDictionary ["event_unix_tm"] = DateTime.UtcNow.ToEpochSeconds();
		itemDictionary ["round_id"] = UserState.gamesPlayed;
		itemDictionary ["amount"] = CoinRewardsConfig.adReward;
		itemDictionary ["currency_cd"] = "coins";
		itemDictionary ["completion"] = "success";
		itemDictionary ["hc_bal"] = UserState.coins + CoinRewardsConfig.adReward;

		Facebook.Unity.FB.LogAppEvent("RewardCoins", null, itemDictionary);

		SolitaireClient.instance.TrackEvent ("GAME_BONUS", itemDictionary);
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "coins", CoinRewardsConfig.adReward, "ad", "videoAd");
		Debug.Log ("AppOnboardCompleted"+CoinRewardsConfig.adReward);

		if (MainGame.instance.gameBoard.profilePanel.isActiveAndEnabled) {
			MainGame.instance.gameBoard.showCoinGain (CoinRewardsConfig.adReward);
		} else {
			UserState.coins += CoinRewardsConfig.adReward;
		}
    }
}
