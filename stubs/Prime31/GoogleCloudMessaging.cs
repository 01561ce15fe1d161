// Stand-in for Prime31's GoogleCloudMessaging (push plugin not rebuilt): registration answers with this install's token on a later frame.
using System;
using UnityEngine;

namespace Prime31 {
	public static class GoogleCloudMessaging {
		static readonly string token = Guid.NewGuid().ToString( "N" );

		public static void register( string gcmSenderId ) {
			Host.NextFrame( () => GoogleCloudMessagingManager.registrationSucceeded( token ) );
		}

		// No push server reaches this machine, so nothing has arrived.
		public static void checkForNotifications() {
			Debug.Log( "GoogleCloudMessaging: no notifications" );
		}
	}
}
