// Stand-in for Unity's UnityEngine.SocialPlatforms local user (engine not rebuilt): sign-in succeeds for the one local user.
using System;

namespace UnityEngine.SocialPlatforms {
	public interface ILocalUser {
		void Authenticate( Action<bool> callback );
		bool authenticated { get; }
	}

	public class LocalUser : ILocalUser {
		public bool authenticated { get; private set; }

		// Answers on the next frame, as after a round trip.
		public void Authenticate( Action<bool> callback ) {
			Host.NextFrame( () => {
				authenticated = true;
				callback( true );
			} );
		}

		// For the platform stand-in's sign-out (GooglePlayGames.PlayGamesPlatform.SignOut).
		public void SignOut() {
			authenticated = false;
		}
	}
}
