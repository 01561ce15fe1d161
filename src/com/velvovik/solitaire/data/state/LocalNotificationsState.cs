/*
 * Tracks which notification ids the user has seen, in the "localNotifications" state entry, and
 * schedules Android local notifications through EtceteraAndroid for inactivity reminders.
 * Scheduled notification ids are kept as a comma-separated list in PlayerPrefs under
 * "notifications". scheduleAndroid adds to that list and cancelSchedule uses it up.
 * setInactivitySchedule clears the old schedule first, so calling it again does not pile up
 * reminders.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Prime31;

using gs;
using gs.data;

using com.velvovik.soliatire;
using com.velvovik.solitaire.utils;

namespace com.velvovik.solitaire.data.state
{
	public class LocalNotificationsState
	{
		private static string LOCAL_NOTIFICATION_01 = "01-Welcome";
		private static string LOCAL_NOTIFICATION_02 = "02-AceUpYourSleeve";
		private static string LOCAL_NOTIFICATION_03 = "03-CardShark";
		private static string LOCAL_NOTIFICATION_04 = "04-Shuffled";
		private static string LOCAL_NOTIFICATION_05 = "05-ComeBack";
		private static string LOCAL_NOTIFICATION_06 = "06-Joker";
		private static string LOCAL_NOTIFICATION_07 = "07-HeartBreak";

		private static void save(bool forceUpdate = false)
		{
			if(!forceUpdate)
			{
				SolitaireClient.instance.startUpdate();
			}
			else
			{
				SolitaireClient.instance.doUpdate();
			}
		}

		private static IDictionary<string, object> notifications
		{
			get 
			{
				IDictionary<string, object> _state = SolitaireClient.instance.state;

				if(!_state.ContainsKey("localNotifications"))
				{
					_state["localNotifications"] = new Dictionary<string,object>();
					save(false);
				}

				return _state["localNotifications"] as IDictionary<string, object>;
			}
		}

		public static bool seenByUser(string id)
		{
			// An id counts as seen only if it is a key in the section; the stored value itself is
			// an empty dictionary.
			return notifications.ContainsKey(id);
		}
		
		public static void setAsSeen(string id)
		{
			// Marking an id twice keeps the first entry, but save is still requested each time.
			if(!notifications.ContainsKey(id))
			{
				notifications[id] = new Dictionary<string, object>();
			}

			save(false);
		}
		
		public static void cancelSchedule()
		{
			Debug.Log("cancelSchedule");

			if(PlayerPrefs.HasKey("notifications"))
			{
				string notificationIDs = PlayerPrefs.GetString("notifications");
			
				Debug.Log("notification: " + notificationIDs);
			
				// Each piece must parse as an int. An empty or non-numeric piece makes
				// Convert.ToInt32 throw before the key is deleted.
				string[] notificationIDArray = notificationIDs.Split(',');

				for(int i = 0; i < notificationIDArray.Length; i++)
				{
					int notificationId = System.Convert.ToInt32(notificationIDArray[i]);
					Debug.Log("kill notification: " + notificationId);

					EtceteraAndroid.cancelNotification(notificationId);
				}
			}
			
			// The key is deleted even when it was absent, so the next scheduleAndroid call starts
			// a fresh list.
			PlayerPrefs.DeleteKey("notifications");			
		}
		
		public static void setInactivitySchedule()
		{
			Debug.Log("setInactivitySchedule");

			cancelSchedule();

			// The delays are 4, 24, 72 and 168 hours. Each title and subtitle comes from
			// GameDictionary text keys.
			scheduleAndroid(4, GameDictionary.instance.getKey("TEXT_NOTIFY_04_AND_TITLE"), GameDictionary.instance.getKey("TEXT_NOTIFY_04_AND_SUBTITLE"));
			scheduleAndroid(24, GameDictionary.instance.getKey("TEXT_NOTIFY_05_AND_TITLE"), GameDictionary.instance.getKey("TEXT_NOTIFY_05_AND_SUBTITLE"));
			scheduleAndroid(72, GameDictionary.instance.getKey("TEXT_NOTIFY_06_AND_TITLE"), GameDictionary.instance.getKey("TEXT_NOTIFY_06_AND_SUBTITLE"));
			scheduleAndroid(168, GameDictionary.instance.getKey("TEXT_NOTIFY_07_AND_TITLE"), GameDictionary.instance.getKey("TEXT_NOTIFY_07_AND_SUBTITLE"));
		}
		
		static void scheduleAndroid(int hours,string title,string subtitle)
		{
			// Hours become seconds: 4 hours gives 4 * 60 * 60 = 14400.
			var config = new AndroidNotificationConfiguration(hours * 60 * 60,title,subtitle,string.Empty)
			{
				extraData = "null",
				groupKey = "null",
			};

			int notificationId = EtceteraAndroid.scheduleNotification( config );

			string notificationIDs = string.Empty;

			// Appends to the stored list, so "12" plus id 13 becomes "12,13" and cancelSchedule
			// can later cancel both.
			if(PlayerPrefs.HasKey("notifications"))
			{
				notificationIDs = PlayerPrefs.GetString("notifications");
			
				notificationIDs = notificationIDs + "," + notificationId.ToString();
			}
			else
			{
				notificationIDs = notificationId.ToString();
			}
			
			Debug.Log("notifications: " + notificationIDs);
			
			PlayerPrefs.SetString("notifications", notificationIDs);
		}
	}
}
