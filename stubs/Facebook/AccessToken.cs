// Stand-in for the Facebook SDK's Facebook.Unity.AccessToken (SDK not rebuilt): the signed-in user's token.
namespace Facebook.Unity {
	public class AccessToken {
		// Null until a sign-in succeeds.
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string UserId { get; private set; }

		internal AccessToken( string userId ) {
			UserId = userId;
		}
	}
}
