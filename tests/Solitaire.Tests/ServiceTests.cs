/*
 * Exercises the ad, Facebook, Google Play, push, reminder and start-up integrations against the
 * running game that the "game" collection fixture shares. Each test drives UI handlers directly
 * and advances the frame loop through Host and Game helpers. It then checks counters it sampled
 * first (shown ad units, coins, analytics events, requested URLs), looking only at what was added
 * after. Tests that change shared state put it back in finally blocks, because later tests in the
 * collection see the same game. That shared state covers ad fill and reward flags, draw mode,
 * scoring, the social id and event subscriptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using com.adjust.sdk;
using com.velvovik.soliatire;
using com.velvovik.solitaire;
using com.velvovik.solitaire.data;
using com.velvovik.solitaire.data.state;
using com.velvovik.solitaire.ui;
using com.velvovik.solitaire.utils;
using Facebook.Unity;
using gs.analytics;
using gs.data;
using Prime31;
using UnityEngine;
using Xunit;

namespace Solitaire.Tests {
	// Ads, Facebook, Google Play, push, reminders and the start-up services, through the stand-ins.
	[Collection( "game" )]
	public class ServiceTests {
		/// <summary>
		/// Kept to read files the start wrote, such as the saved client JSON under its data path.
		/// </summary>
		readonly GameFixture start;

		/// <summary>
		/// xUnit passes the one fixture instance of the collection, so the game is started once for
		/// all these tests.
		/// </summary>
		public ServiceTests( GameFixture fixture ) {
			start = fixture;
		}

		static SolitaireAdManager ads { get { return SolitaireAdManager.instance; } }
		/// <summary>
		/// The overlay that is up while an ad or sign-in is pending; tests use its active state to
		/// tell when such a flow has ended.
		/// </summary>
		static GameObject shield { get { return Game.main.adShield; } }

		/// <summary>
		/// Filters the whole event list, which grows across tests, so callers compare counts or
		/// Skip the entries they counted before.
		/// </summary>
		static List<AnalyticsEvent> events( string type ) {
			return SolitaireClient.instance.analytics.events.FindAll( e => e.type == type );
		}

		// What the code logs while the action and the given seconds run.
		static string log( Action action, float seconds = 0.5f ) {
			// The previous writer is put back in finally, so a throwing action does not leave
			// Console captured for later tests.
			TextWriter console = Console.Out;
			StringWriter text = new StringWriter();
			Console.SetOut( text );
			try {
				action();
				// Running the frame loop after the action also captures what is logged on later
				// frames; 0 seconds keeps only the synchronous output.
				Host.RunFor( seconds );
			} finally {
				Console.SetOut( console );
			}
			return text.ToString();
		}

		// Raises a push SDK event, as the plugin does when Android hands it one.
		static void push( string name, object arg ) {
			// Reads the private static delegate behind the named event and invokes every
			// subscriber with the argument; with no subscriber the field is null and the cast call
			// throws.
			FieldInfo field = typeof( GoogleCloudMessagingManager ).GetField( name, BindingFlags.NonPublic | BindingFlags.Static );
			( (Delegate)field.GetValue( null ) ).DynamicInvoke( arg );
		}

		// Waits for a deal that starts on a later frame (after a video), then for its end.
		static void dealt() {
			// Fails after 5 s if the deal never starts, instead of waiting on a deal that is not
			// coming.
			Assert.True( Host.RunUntil( () => Game.main.gameData.isDealing, 5f ), "no deal started" );
			Game.WaitDeal();
		}

		// Deals the easy deck in draw 1 and wins it, up to the results panel's buttons.
		static void win() {
			// The second argument is the draw count, so this win always runs in draw 1 whatever
			// the prefs hold.
			Game.Deal( Game.easyWin, 1 );
			Game.PlayEasyWin();
			// Skips the win animation, then gives the results sequence 6 s to bring up the panel.
			Game.main.skipWinAnim();
			Host.RunFor( 6f );
			Assert.True( Game.board.winningPanel.gameObject.activeSelf );
		}

		// Runs a test's body with the draw and scoring it found restored after, and a standard game dealt.
		static void keepPrefs( Action body ) {
			// Read before the body runs so the finally can put them back even when an assertion
			// fails partway.
			int draw = SolitairePrefs.cardsTurned;
			SCORING scoring = SolitairePrefs.scoringMode;
			try {
				body();
			} finally {
				// Ads are made to fill and reward again, so a body that turned them off does not
				// starve later tests.
				MoPub.fillAds = true;
				MoPub.rewardVideos = true;
				// Re-dealing with the saved draw count leaves a fresh game in progress in the mode
				// the test found.
				Game.Deal( Game.easyWin, draw );
				SolitairePrefs.scoringMode = scoring;
				Game.CloseAll();
			}
		}

		[Fact]
		public void InterstitialShowsBeforeANewGameAndTheDealFollowsItsClose() {
			// A zero delay makes the interstitial due on this very new game; the saved value is
			// put back after the body.
			int delay = ads.adDelay;
			keepPrefs( () => {
				Game.Deal( Game.easyWin );
				Assert.True( UserState.showAds );
				ads.adDelay = 0;
				int shown = MoPub.shownAds.Count;
				// cancel() brings up the new-game panel; the two frames let it become active
				// before OnNewGame is called.
				Game.board.bottomPanel.cancel();
				Game.Step( 2 );
				Game.board.newGamePanel.OnNewGame();
				// The shield is up and the last column is still empty: the deal waits for the
				// interstitial to close.
				Assert.True( shield.activeSelf );
				Assert.Empty( Game.board.tableauCards[6].uiCards );
				Game.WaitDeal();
				Assert.False( shield.activeSelf );
				// Exactly one ad was shown for this new game, and it was the interstitial unit.
				Assert.Equal( new[] { ads.interstitialAdUnit }, MoPub.shownAds.Skip( shown ) );

				// No ad loaded: the deal goes on at once.
				MoPub.fillAds = false;
				Game.board.bottomPanel.cancel();
				Game.Step( 2 );
				Game.board.newGamePanel.OnNewGame();
				// With no fill there is no shield and the deal starts on the same frame, and no
				// further ad is counted.
				Assert.False( shield.activeSelf );
				Assert.True( Game.main.gameData.isDealing );
				Game.WaitDeal();
				Assert.Equal( shown + 1, MoPub.shownAds.Count );
				MoPub.fillAds = true;
				// Waits for the next interstitial to load so the third case has one to show.
				Assert.True( Host.RunUntil( () => ads.interstitialReady, 5f ) );

				// The ad's dismiss comes after the fallback timer has dealt: it does not deal again.
				MoPubManager.onInterstitialDismissedEvent -= ads.onInterstitialDismissedEvent;
				// With the manager unsubscribed, the ad's own close never reaches it, so only the
				// fallback timer can deal; 5.5 s runs past that timer.
				try {
					Game.board.bottomPanel.cancel();
					Game.Step( 2 );
					Game.board.newGamePanel.OnNewGame();
					Assert.True( shield.activeSelf );
					Host.RunFor( 5.5f );
					Game.WaitDeal();
					// The late dismiss is delivered by hand only after the timer's deal has
					// finished.
					ads.onInterstitialDismissedEvent();
					Host.RunFor( 3f );
					// Seven cards in the last column and 24 in the stock (28 + 24 = 52) are the
					// counts of a single deal.
					Assert.Equal( 7, Game.board.tableauCards[6].uiCards.Count );
					Assert.Equal( 24, Game.main.gameData.deck.getSize() );
				} finally {
					// Re-subscribed in finally so later tests keep the manager's handling of the
					// dismiss.
					MoPubManager.onInterstitialDismissedEvent += ads.onInterstitialDismissedEvent;
				}
			} );
			ads.adDelay = delay;
		}

		[Fact]
		public void WinVideoPaysTheBonusOnceThroughTheCoinGain() {
			keepPrefs( () => {
				win();
				UIWinningPanel panel = Game.board.winningPanel;
				// The bonus is the coin score the panel shows times the configured factor, e.g.
				// "120" with a factor of 3 gives 360.
				int bonus = int.Parse( panel.coinsScore.text ) * CoinRewardsConfig.winCoinBonus;
				int coins = UserState.coins, adverts = AchievementState.adverts, shown = MoPub.shownAds.Count;
				Assert.True( ads.videoAdReady4x );
				// Watching the video shows the shield; a second later the reward unit has played
				// and the bonus is credited once.
				panel.onWatchVideo();
				Assert.True( shield.activeSelf );
				Host.RunFor( 1f );
				Assert.False( shield.activeSelf );
				Assert.Equal( new[] { ads.reward4XUnit }, MoPub.shownAds.Skip( shown ) );
				Assert.Equal( coins + bonus, UserState.coins );
				// The coin panel shows the gain formatted with group separators ("n0"), e.g.
				// "+1,200" under an English culture.
				Assert.Equal( "+" + bonus.ToString( "n0" ), Game.board.coinPanel.coins.text );
				Assert.Equal( adverts + 1, AchievementState.adverts );
				// Waits for the next video to load so later tests find one ready.
				Assert.True( Host.RunUntil( () => ads.videoAdReady4x, 5f ) );
			} );
		}

		[Fact]
		public void CoinVideoPaysOnlyWhenTheVideoReportsItsReward() {
			// Sampled outside keepPrefs because this test only touches coins and the two ad flags,
			// which its own finally resets.
			int coins = UserState.coins, shown = MoPub.shownAds.Count;
			ads.showVideoAd( "More Coins" );
			Host.RunFor( 1f );
			Assert.Equal( new[] { ads.rewardAdCoinsUnit }, MoPub.shownAds.Skip( shown ) );
			Assert.Equal( coins + CoinRewardsConfig.adReward, UserState.coins );

			// Closed unrewarded, and then none loaded (the re-request finds no fill): nothing is paid.
			try {
				// No reward means the next video closes unrewarded, and no fill means the
				// re-request after that close loads nothing.
				MoPub.rewardVideos = false;
				MoPub.fillAds = false;
				// Waits for the video that was already loaded before the flags changed.
				Assert.True( Host.RunUntil( () => ads.videoAdReadyCoins, 5f ) );
				ads.showVideoAd( "More Coins" );
				Host.RunFor( 1f );
				// That video was shown (two in all since the sample), but it paid nothing and no
				// other loaded after it.
				Assert.Equal( shown + 2, MoPub.shownAds.Count );
				Assert.False( ads.videoAdReadyCoins );
				// With none loaded, asking again shows nothing and leaves no shield up.
				ads.showVideoAd( "More Coins" );
				Host.RunFor( 1f );
				Assert.Equal( shown + 2, MoPub.shownAds.Count );
				Assert.False( shield.activeSelf );
				Assert.Equal( coins + CoinRewardsConfig.adReward, UserState.coins );
			} finally {
				MoPub.rewardVideos = true;
				MoPub.fillAds = true;
				// Asks for a video again with the flags restored and gives it two seconds to load
				// for later tests.
				ads.requestVideoAd( "profile" );
				Host.RunFor( 2f );
			}
		}

		[Fact]
		public void ChallengeReplayVideoDealsTheChallengeAgainOnlyWhenRewarded() {
			keepPrefs( () => {
				Game.Deal( Game.easyWin );
				// The challenge is played from its panel, and dealt() waits for the deal that
				// follows the video.
				Game.board.showDailyChallenge( true );
				Game.board.dailyChallengePanel.OnPlay();
				dealt();
				Assert.True( Game.main.gameData.isChallengeGame );
				int rounds = events( "ROUND_START" ).Count, shown = MoPub.shownAds.Count;
				// In a challenge game cancel() opens the quit panel, whose retry plays the replay
				// video before dealing again.
				Game.board.bottomPanel.cancel();
				Assert.True( Game.board.quitGamePanel.gameObject.activeSelf );
				Game.Step( 2 );
				Game.board.quitGamePanel.OnRetry();
				dealt();
				// One video was shown, from the replay unit, and it led to one more round and
				// today's challenge deck.
				Assert.Equal( new[] { ads.rewardAdReplayUnit }, MoPub.shownAds.Skip( shown ) );
				Assert.Equal( rounds + 1, events( "ROUND_START" ).Count );
				Assert.Equal( DailyChallengeState.deck, Game.main.gameData.lastDeck );

				// Closed unrewarded: the daily challenge panel comes back and nothing is dealt.
				MoPub.rewardVideos = false;
				// Waits for the next replay video to load before the unrewarded attempt.
				Assert.True( Host.RunUntil( () => ads.videoAdReadyChallenge, 5f ) );
				Game.board.bottomPanel.cancel();
				Game.board.quitGamePanel.OnRetry();
				Host.RunFor( 1f );
				Assert.Equal( shown + 2, MoPub.shownAds.Count );
				// The unrewarded close reopens the challenge panel, with no new round started.
				Assert.True( Game.board.dailyChallengePanel.gameObject.activeSelf );
				Assert.Equal( rounds + 1, events( "ROUND_START" ).Count );
				// Closed here so the next case starts from the board.
				Game.board.showDailyChallenge( false );

				// The fallback timer grants the replay before the video reports: its reward and
				// close that follow deal nothing more and open no panel.
				MoPub.rewardVideos = true;
				Assert.True( Host.RunUntil( () => ads.videoAdReadyChallenge, 5f ) );
				Game.board.bottomPanel.cancel();
				Game.board.quitGamePanel.OnRetry();
				// Waits up to a second until the third replay video is counted as shown.
				Assert.True( Host.RunUntil( () => MoPub.shownAds.Count == shown + 3, 1f ) );
				// Closing the shield by hand grants the replay ahead of the video's own reward
				// report.
				Game.main.closeVideoAdShield();
				dealt();
				// The extra second lets the late reward and close arrive; the round count then
				// shows a single extra deal.
				Host.RunFor( 1f );
				Assert.Equal( rounds + 2, events( "ROUND_START" ).Count );
				Assert.False( Game.board.dailyChallengePanel.gameObject.activeSelf );
			} );
		}

		[Fact]
		public void AppOnboardPresentationCreditsTheAdReward() {
			int reward = CoinRewardsConfig.adReward;
			Game.board.showProfilePanel( true );
			int coins = UserState.coins, bonuses = events( "GAME_BONUS" ).Count;
			// The ad runs behind the shield for half a second, and then the reward is credited
			// with one GAME_BONUS event.
			Game.board.profilePanel.OnAd();
			Game.Step();
			Assert.True( shield.activeSelf );
			Host.RunFor( 0.5f );
			Assert.False( shield.activeSelf );
			Assert.Equal( coins + reward, UserState.coins );
			// Unlike the win bonus, this text is the plain number with no grouping.
			Assert.Equal( "+" + reward, Game.board.coinPanel.coins.text );
			Assert.Equal( "More Coins", events( "GAME_BONUS" ).Skip( bonuses ).Single().data["item_id"] );

			// From the board's own ad button, with the profile closed: credited directly.
			Game.board.showProfilePanel( false );
			// The board's own button, with the profile closed, pays the same reward a second time.
			Game.main.OnAd();
			Host.RunFor( 0.5f );
			Assert.Equal( coins + 2 * reward, UserState.coins );

			// None available: the tooltip says so.
			AppOnboard.available = false;
			// With no presentation available, a tooltip explains it and no coins change; the flag
			// is set back and the tooltip closed in finally.
			try {
				Game.main.OnAd();
				Game.Step();
				Assert.True( Game.board.toolTip.gameObject.activeSelf );
				Assert.Equal( GameDictionary.instance.getKey( "TOOLTIP_NO_ADVERTS" ), Game.board.toolTip.description.text );
				Assert.Equal( coins + 2 * reward, UserState.coins );
			} finally {
				AppOnboard.available = true;
				Game.board.toolTip.OnClose();
			}
		}

		[Fact]
		public void FacebookConnectLinksTheAccountAndPaysTheBonusOnce() {
			// The social id and connect flag are read first and put back in finally, so later
			// tests see the account as it was.
			string socialId = SolitaireClient.instance.client.SocialId;
			bool connected = UserState.hasConnectedToFacebook;
			UISettings settings = Game.board.settingsPanel;
			Game.board.showSettingsPanel( true );
			try {
				// Cleared so the connect bonus is due on this login.
				UserState.hasConnectedToFacebook = false;
				int coins = UserState.coins, bonuses = events( "GAME_BONUS" ).Count;
				settings.OnFacebook();
				Assert.True( shield.activeSelf );
				// The login runs behind the shield; up to 5 s are allowed for it to finish.
				Assert.True( Host.RunUntil( () => !shield.activeSelf, 5f ) );
				// The linked social id is "fb" followed by the access token's user id, and the
				// settings label shows it.
				string id = "fb" + AccessToken.CurrentAccessToken.UserId;
				Assert.Equal( id, SolitaireClient.instance.client.SocialId );
				Assert.Equal( "FBID: " + id, settings.facebookID.text );
				Assert.Equal( coins + CoinRewardsConfig.facebookConnectBonus, UserState.coins );
				Assert.Equal( "fb_connect", events( "GAME_BONUS" ).Skip( bonuses ).Single().data["item_id"] );

				// A later login pays nothing.
				settings.OnFacebook();
				// A second login links again but pays no bonus and logs no bonus event.
				Assert.True( Host.RunUntil( () => !shield.activeSelf, 5f ) );
				Host.RunFor( 0.5f );
				Assert.Equal( coins + CoinRewardsConfig.facebookConnectBonus, UserState.coins );
				Assert.Equal( bonuses + 1, events( "GAME_BONUS" ).Count );

				// The share call writes what it does to Console, which log captures.
				string shared = log( Game.main.facebookConnect.share );
				Assert.Contains( "FB.ShareLink: https://developers.facebook.com/", shared );
				// The shared text has a line that starts with the user id followed by an
				// underscore.
				Assert.Contains( "\n" + AccessToken.CurrentAccessToken.UserId + "_", shared );
			} finally {
				SolitaireClient.instance.client.SocialId = socialId;
				UserState.hasConnectedToFacebook = connected;
				Game.board.showSettingsPanel( false );
			}
		}

		[Fact]
		public void GooglePlaySignsInAndOutAndAWinReportsItsScore() {
			UISettings settings = Game.board.settingsPanel;
			keepPrefs( () => {
				// The start signed the player in; the button signs out, then in again.
				Game.board.showSettingsPanel( true );
				// The start signed the player in; each press of the button flips the sign-in and
				// the achievements button follows it.
				Assert.True( Social.localUser.authenticated );
				Assert.True( settings.gameCenterAchievement.activeSelf );
				settings.OnGameCenter();
				Assert.False( Social.localUser.authenticated );
				Assert.False( settings.gameCenterAchievement.activeSelf );
				settings.OnGameCenter();
				// Two frames let the new sign-in finish.
				Game.Step( 2 );
				Assert.True( Social.localUser.authenticated );
				Assert.True( settings.gameCenterAchievement.activeSelf );
				// With 0 seconds, only what the buttons log at once is captured.
				Assert.Contains( "Social.ShowLeaderboardUI", log( settings.OnGameCenterLeaderboard, 0f ) );
				Assert.Contains( "Social.ShowAchievementsUI", log( settings.OnGameCenterAchievements, 0f ) );
				Game.board.showSettingsPanel( false );

				int reports = Social.reportedScores.Count;
				win();
				// A draw-1 win reports exactly one score: the final game score on the draw-1
				// leaderboard.
				Assert.Equal( new[] { new KeyValuePair<string, long>( AchievementManager.GPS_LEADERBOARD_1CARD, Game.main.gameData.score ) }, Social.reportedScores.Skip( reports ) );
			} );
		}

		[Fact]
		public void PushTokenIsKeptSentAndReportedAndANotificationIsTracked() {
			// The token registered at start is kept in game data and written to the saved client
			// file as identifiers.deviceToken.
			string token = GameData.instance.deviceToken;
			Assert.False( string.IsNullOrEmpty( token ) );
			Dictionary<string, object> client = JSON.Parse<Dictionary<string, object>>( File.ReadAllText( Path.Combine( start.dataPath, "gs_client.json" ) ) );
			Assert.Equal( token, Data.Opt<string>( client, "identifiers.deviceToken" ) );
			// The latest session event carries the same token and the backend client id.
			AnalyticsEvent session = events( "SESSION_DATA" ).Last();
			Assert.Equal( token, session.data["token_id"] );
			Assert.Equal( SolitaireClient.instance.ClientId, session.data["backend_id"] );

			// A later token is not kept or reported again.
			int sessions = events( "SESSION_DATA" ).Count;
			// A second registration with another token keeps the first token and sends no new
			// session event.
			push( "registrationSucceededEvent", "a-later-token" );
			Host.RunFor( 0.1f );
			Assert.Equal( token, GameData.instance.deviceToken );
			Assert.Equal( sessions, events( "SESSION_DATA" ).Count );

			int requests = WWW.requestedUrls.Count;
			// Opening a notification makes one request to the open-push tracking URL with the app
			// id and the push id.
			push( "notificationReceivedEvent", new Dictionary<string, object> { { "pushid", "p42" } } );
			Host.RunFor( 0.1f );
			string url = WWW.requestedUrls.Skip( requests ).Single();
			Assert.StartsWith( Game.main.TRACKOPENPUSH_URL + "?appid=3038&pushid=p42&", url );
			Assert.EndsWith( "&event_cd=OPEN_PUSH", url );
		}

		[Fact]
		public void RemindersReplaceTheScheduledOnesWithTheFourInactivityTexts() {
			// The ids scheduled so far, read from PlayerPrefs as a comma list; this relies on the
			// start having scheduled some, since an empty string would split into one empty id
			// that int.Parse rejects.
			string[] ids = PlayerPrefs.GetString( "notifications" ).Split( ',' );
			LocalNotificationsState.setInactivitySchedule();
			string[] next = PlayerPrefs.GetString( "notifications" ).Split( ',' );
			Assert.Equal( 4, next.Length );
			// Every earlier id is cancelled when the new schedule is set.
			foreach( string id in ids ) {
				Assert.False( EtceteraAndroid.scheduledNotifications.ContainsKey( int.Parse( id ) ) );
			}
			// Hours after now for the four reminders, e.g. 24 h is 86400 s.
			int[] hours = { 4, 24, 72, 168 };
			for( int i = 0; i < 4; i++ ) {
				AndroidNotificationConfiguration n = EtceteraAndroid.scheduledNotifications[int.Parse( next[i] )];
				Assert.Equal( hours[i] * 3600L, n.secondsFromNow );
				// i + 4 yields the keys TEXT_NOTIFY_04 to TEXT_NOTIFY_07 for the titles and
				// subtitles.
				Assert.Equal( GameDictionary.instance.getKey( "TEXT_NOTIFY_0" + ( i + 4 ) + "_AND_TITLE" ), n.title );
				Assert.Equal( GameDictionary.instance.getKey( "TEXT_NOTIFY_0" + ( i + 4 ) + "_AND_SUBTITLE" ), n.subtitle );
			}
			// The subtitle is the dictionary's text, not the key itself, so the key resolved.
			Assert.NotEqual( "TEXT_NOTIFY_04_AND_SUBTITLE", EtceteraAndroid.scheduledNotifications[int.Parse( next[0] )].subtitle );
		}

		[Fact]
		public void StartUpServicesStartOnceAndReportTheSession() {
			// The start sets the app code as an Adjust session callback parameter.
			Assert.Equal( "3038", Adjust.sessionCallbackParameters["application_cd"] );
			string device = Utils.isPhone ? "PHONE" : "TABLET";
			// The interstitial unit is chosen by device kind, PHONE or TABLET.
			Assert.Equal( device + "_INTERSTITIAL_AD_UNIT_ID", ads.interstitialAdUnit );
			Assert.True( MoPub.banners[ads.bannerAdUnit] );
			// Every private static event of the manager has exactly one handler, so the start
			// subscribed once; a null field here would throw.
			foreach( FieldInfo field in typeof( MoPubManager ).GetFields( BindingFlags.NonPublic | BindingFlags.Static ) ) {
				Assert.Single( ( (Delegate)field.GetValue( null ) ).GetInvocationList() );
			}
			// The first session event of the run is an "IN" session with the client id and the
			// device's unique id.
			AnalyticsEvent first = events( "SESSION_DATA" )[0];
			Assert.Equal( "IN", first.data["session_type"] );
			Assert.Equal( SolitaireClient.instance.ClientId, first.data["backend_id"] );
			Assert.Equal( SystemInfo.deviceUniqueIdentifier, first.data["unique_id"] );
		}
	}
}
