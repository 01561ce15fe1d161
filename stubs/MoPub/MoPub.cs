// Stand-in for the MoPub ads SDK's MoPub class (SDK not rebuilt): units load on a later frame and report through MoPubManager's events.
using System.Collections.Generic;
using UnityEngine;

public enum MoPubAdPosition { TopCenter }

public static class MoPub {
	// Test switches: fillAds false makes every request fail to load; rewardVideos false makes videos close unrewarded.
	public static bool fillAds = true;
	public static bool rewardVideos = true;

	// Banner units and whether each is shown; the units shown as interstitials or videos, in order.
	public static readonly Dictionary<string, bool> banners = new Dictionary<string, bool>();
	public static readonly List<string> shownAds = new List<string>();

	// Units loaded and not yet shown.
	static readonly HashSet<string> loaded = new HashSet<string>();

	public static void initializeRewardedVideo() {
	}

	public static void loadBannerPluginsForAdUnits( string[] adUnitIds ) {
		Debug.Log( "MoPub banner units: " + string.Join( ", ", adUnitIds ) );
	}

	public static void loadInterstitialPluginsForAdUnits( string[] adUnitIds ) {
		Debug.Log( "MoPub interstitial units: " + string.Join( ", ", adUnitIds ) );
	}

	public static void loadRewardedVideoPluginsForAdUnits( string[] adUnitIds ) {
		Debug.Log( "MoPub rewarded video units: " + string.Join( ", ", adUnitIds ) );
	}

	public static void createBanner( string adUnitId, MoPubAdPosition position ) {
		banners[adUnitId] = true;
		bool fill = fillAds;
		Host.NextFrame( () => {
			if( fill )
				MoPubManager.adLoaded();
			else
				MoPubManager.adFailed();
		} );
	}

	public static void showBanner( string adUnitId, bool shouldShow ) {
		if( banners.ContainsKey( adUnitId ) )
			banners[adUnitId] = shouldShow;
	}

	public static void destroyBanner( string adUnitId ) {
		banners.Remove( adUnitId );
	}

	public static void requestInterstitialAd( string adUnitId, string keywords ) {
		bool fill = fillAds;
		Host.NextFrame( () => {
			if( fill ) {
				loaded.Add( adUnitId );
				MoPubManager.interstitialLoaded();
			} else
				MoPubManager.interstitialFailed();
		} );
	}

	// A loaded unit shows and is dismissed on a later frame; an unloaded one fails.
	public static void showInterstitialAd( string adUnitId ) {
		if( !loaded.Remove( adUnitId ) ) {
			Host.NextFrame( MoPubManager.interstitialFailed );
			return;
		}
		Debug.Log( "MoPub: showing interstitial " + adUnitId );
		shownAds.Add( adUnitId );
		Host.NextFrame( MoPubManager.interstitialDismissed );
	}

	public static void requestRewardedVideo( string adUnitId, object mediationSettings, string keywords, double latitude, double longitude ) {
		bool fill = fillAds;
		Host.NextFrame( () => {
			if( fill ) {
				loaded.Add( adUnitId );
				MoPubManager.rewardedVideoLoaded( adUnitId );
			} else
				MoPubManager.rewardedVideoFailed( "No fill for ad unit " + adUnitId );
		} );
	}

	// A loaded video plays: its reward (unless rewardVideos is off) on the next frame, its close on the one after.
	public static void showRewardedVideo( string adUnitId ) {
		if( !loaded.Remove( adUnitId ) ) {
			Host.NextFrame( () => MoPubManager.rewardedVideoFailed( "No video loaded for ad unit " + adUnitId ) );
			return;
		}
		Debug.Log( "MoPub: showing rewarded video " + adUnitId );
		shownAds.Add( adUnitId );
		bool reward = rewardVideos;
		Host.NextFrame( () => {
			if( reward )
				MoPubManager.rewardedVideoReceivedReward( true );
			Host.NextFrame( MoPubManager.rewardedVideoClosed );
		} );
	}
}
