// Stand-in for the "gs" client library's gs.analytics.Analytics (server not rebuilt): records each event in
// a list that tests can read, and logs it.
using System;
using System.Collections.Generic;
using gs.data;

namespace gs.analytics {
	public class Analytics {
		public readonly List<AnalyticsEvent> events = new List<AnalyticsEvent>();
		public readonly List<MTXTrackingData> transactions = new List<MTXTrackingData>();

		public void TrackEvent( string type, Dictionary<string, object> data ) {
			// A copy, as sent at this moment: callers may change their dictionary afterwards.
			var copy = data == null ? null : new Dictionary<string, object>( data );
			events.Add( new AnalyticsEvent( type, copy ) );
			UnityEngine.Debug.Log( "[gs analytics] " + type + " " + JSON.Stringify( copy ) );
		}

		// The callback hears whether the transaction was recorded.
		public void TrackMTX( MTXTrackingData data, Action<bool> callback ) {
			transactions.Add( data );
			UnityEngine.Debug.Log( "[gs analytics] MTX" );
			if( callback != null )
				callback( true );
		}
	}

	public class AnalyticsEvent {
		public readonly string type;
		public readonly Dictionary<string, object> data;

		public AnalyticsEvent( string type, Dictionary<string, object> data ) {
			this.type = type;
			this.data = data;
		}
	}

	// A purchase to track; the game only passes it through (SolitaireClient.TrackMTX, which nothing calls).
	public class MTXTrackingData {
	}
}
