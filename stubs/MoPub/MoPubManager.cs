// Stand-in for the MoPub ads SDK's MoPubManager (SDK not rebuilt): the events that report ads, shaped as the game's handlers.
using System;

public static class MoPubManager {
	public static event Action onAdLoadedEvent;						// banner
	public static event Action onAdFailedEvent;
	public static event Action onInterstitialLoadedEvent;
	public static event Action onInterstitialFailedEvent;
	public static event Action onInterstitialExpiredEvent;			// a loaded interstitial never expires here
	public static event Action onInterstitialDismissedEvent;
	public static event Action<string> onRewardedVideoLoadedEvent;	// the ad unit id
	public static event Action<string> onRewardedVideoFailedEvent;	// a message naming the ad unit id
	public static event Action<bool> onRewardedVideoReceivedRewardEvent;
	public static event Action onRewardedVideoClosedEvent;

	internal static void adLoaded() { onAdLoadedEvent?.Invoke(); }
	internal static void adFailed() { onAdFailedEvent?.Invoke(); }
	internal static void interstitialLoaded() { onInterstitialLoadedEvent?.Invoke(); }
	internal static void interstitialFailed() { onInterstitialFailedEvent?.Invoke(); }
	internal static void interstitialDismissed() { onInterstitialDismissedEvent?.Invoke(); }
	internal static void rewardedVideoLoaded( string adUnitId ) { onRewardedVideoLoadedEvent?.Invoke( adUnitId ); }
	internal static void rewardedVideoFailed( string message ) { onRewardedVideoFailedEvent?.Invoke( message ); }
	internal static void rewardedVideoReceivedReward( bool rewarded ) { onRewardedVideoReceivedRewardEvent?.Invoke( rewarded ); }
	internal static void rewardedVideoClosed() { onRewardedVideoClosedEvent?.Invoke(); }
}
