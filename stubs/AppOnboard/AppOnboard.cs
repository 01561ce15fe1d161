// Stand-in for the AppOnboard SDK (not rebuilt): a presentation that begins and completes on later frames.
using System;
using UnityEngine;

public class AppOnboard {
	// Test switch: false makes every presentation unavailable.
	public static bool available = true;

	public static AppOnboard Instance { get; } = new AppOnboard();

	public event Action OnExperienceBegan;
	public event Action<bool, bool> OnExperienceCompleted;	// reachedEnd, visitedStore

	public bool ShowPresentationForZoneIndex( int zoneIndex ) {
		if( !available )
			return false;
		Debug.Log( "AppOnboard: presentation for zone " + zoneIndex );
		Host.NextFrame( () => {
			OnExperienceBegan?.Invoke();
			Host.NextFrame( () => OnExperienceCompleted?.Invoke( true, false ) );
		} );
		return true;
	}
}
