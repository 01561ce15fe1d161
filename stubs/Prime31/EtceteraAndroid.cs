// Stand-in for Prime31's EtceteraAndroid local notifications (plugin not rebuilt): keeps the scheduled notifications by id.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31 {
	public static class EtceteraAndroid {
		static int lastId;

		public static readonly Dictionary<int, AndroidNotificationConfiguration> scheduledNotifications = new Dictionary<int, AndroidNotificationConfiguration>();

		// The app was not started from a notification here.
		public static void checkForNotifications() {
			Debug.Log( "EtceteraAndroid: no notifications" );
		}

		public static int scheduleNotification( AndroidNotificationConfiguration config ) {
			int id = ++lastId;
			scheduledNotifications[id] = config;
			Debug.Log( "EtceteraAndroid: notification " + id + " in " + config.secondsFromNow + " s: " + config.title );
			return id;
		}

		public static void cancelNotification( int notificationId ) {
			scheduledNotifications.Remove( notificationId );
		}
	}
}
