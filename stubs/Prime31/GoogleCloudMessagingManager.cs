// Stand-in for Prime31's GoogleCloudMessagingManager (push plugin not rebuilt): the events the push stand-in raises.
using System;
using System.Collections.Generic;

namespace Prime31 {
	public static class GoogleCloudMessagingManager {
		public static event Action<Dictionary<string, object>> notificationReceivedEvent;
		public static event Action<string> registrationSucceededEvent;
		public static event Action<string> registrationFailedEvent;
		public static event Action unregistrationSucceededEvent;
		public static event Action<string> unregistrationFailedEvent;

		internal static void registrationSucceeded( string registrationId ) {
			if( registrationSucceededEvent != null )
				registrationSucceededEvent( registrationId );
		}
	}
}
