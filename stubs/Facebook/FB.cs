// Stand-in for the Facebook SDK's Facebook.Unity.FB (SDK not rebuilt): sign-in for a local user, the "/me" graph call, sharing, logged app events.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity {
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate( bool isUnityShown );
	public delegate void FacebookDelegate<T>( T result ) where T : IResult;

	public enum HttpMethod { GET }

	public static class FB {
		static int posts;

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn {
			get { return AccessToken.CurrentAccessToken != null; }
		}

		// The user signed in on this machine.
		static string userName {
			get { return Environment.UserName; }
		}

		// A stable numeric id for that user, as Facebook ids are.
		static string userId {
			get {
				uint h = 2166136261;
				foreach( char c in userName )
					h = ( h ^ c ) * 16777619;
				return h.ToString();
			}
		}

		// Every answer comes on a later frame, as after a round trip.
		public static void Init( InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null ) {
			Host.NextFrame( () => {
				IsInitialized = true;
				if( onInitComplete != null )
					onInitComplete();
			} );
		}

		public static void ActivateApp() {
			Debug.Log( "FB.ActivateApp" );
		}

		public static void LogInWithReadPermissions( IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null ) {
			Host.NextFrame( () => {
				var result = new FacebookResult();
				if( IsInitialized )
					AccessToken.CurrentAccessToken = new AccessToken( userId );
				else
					result.Error = "FB.Init() has not been called";
				if( callback != null )
					callback( result );
			} );
		}

		// Answers "/me" (any fields asked) with the user's id and name; the local user has no other fields.
		public static void API( string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null ) {
			Host.NextFrame( () => {
				var result = new FacebookResult();
				string path = query.Split( '?' )[0];
				if( !IsLoggedIn )
					result.Error = "No access token";
				else if( path != "/me" )
					result.Error = "Unsupported graph path " + path;
				else
					result.ResultDictionary = new Dictionary<string, object> {
						{ "id", AccessToken.CurrentAccessToken.UserId },
						{ "name", userName }
					};
				if( callback != null )
					callback( result );
			} );
		}

		public static void ShareLink( Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null ) {
			Debug.Log( "FB.ShareLink: " + contentURL );
			Host.NextFrame( () => {
				var result = new FacebookResult();
				result.PostId = ( IsLoggedIn ? AccessToken.CurrentAccessToken.UserId : userId ) + "_" + ( ++posts );
				if( callback != null )
					callback( result );
			} );
		}

		public static void LogAppEvent( string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null ) {
			string text = "FB.LogAppEvent: " + logEvent;
			if( valueToSum != null )
				text += " " + valueToSum;
			if( parameters != null )
				foreach( var pair in parameters )
					text += " " + pair.Key + "=" + pair.Value;
			Debug.Log( text );
		}
	}
}
