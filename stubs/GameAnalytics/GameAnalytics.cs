// Stand-in for the GameAnalytics SDK's GameAnalyticsSDK.GameAnalytics (analytics SDK not rebuilt): logs the events.
using UnityEngine;

namespace GameAnalyticsSDK {
	public enum GAResourceFlowType { Source, Sink }

	/// <summary>
	/// Each call in this stub only writes to the Unity log, while the real SDK sends events to
	/// GameAnalytics.
	/// </summary>
	public static class GameAnalytics {
		public static void Initialize() {
			Debug.Log( "GameAnalytics.Initialize" );
		}

		public static void NewResourceEvent( GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId ) {
			Debug.Log( "GameAnalytics resource: " + flowType + " " + amount + " " + currency + " " + itemType + "/" + itemId );
		}

		public static void NewDesignEvent( string eventName ) {
			Debug.Log( "GameAnalytics design: " + eventName );
		}

		public static void SetFacebookId( string facebookId ) {
			Debug.Log( "GameAnalytics Facebook id: " + facebookId );
		}
	}
}
