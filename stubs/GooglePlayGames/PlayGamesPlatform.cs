// Stand-in for Google Play Games' GooglePlayGames.PlayGamesPlatform (SDK not rebuilt): sign-in itself goes through Social.localUser.
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames {
	public class PlayGamesPlatform {
		public static bool DebugLogEnabled;

		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

		public static PlayGamesPlatform Activate() {
			Debug.Log( "PlayGamesPlatform.Activate" );
			return Instance;
		}

		public void SignOut() {
			LocalUser user = Social.localUser as LocalUser;
			if( user != null )
				user.SignOut();
		}
	}
}
