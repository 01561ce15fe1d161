// Stand-in for Unity's UnityEngine.Social (engine not rebuilt): the local user, and the scores reported to leaderboards.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine {
	public static class Social {
		static readonly LocalUser user = new LocalUser();

		// Each accepted report: leaderboard id and score, oldest first.
		public static readonly List<KeyValuePair<string, long>> reportedScores = new List<KeyValuePair<string, long>>();

		public static ILocalUser localUser {
			get { return user; }
		}

		// Accepted only for a signed-in user; the callback hears on the next frame.
		public static void ReportScore( long score, string board, Action<bool> callback ) {
			bool ok = user.authenticated;
			if( ok ) {
				reportedScores.Add( new KeyValuePair<string, long>( board, score ) );
			}
			Host.NextFrame( () => callback( ok ) );
		}

		public static void ShowLeaderboardUI() {
			Debug.Log( "Social.ShowLeaderboardUI" );
		}

		public static void ShowAchievementsUI() {
			Debug.Log( "Social.ShowAchievementsUI" );
		}
	}
}
