// Stand-in for the Adjust attribution SDK, com.adjust.sdk (SDK not rebuilt): keeps the session parameters and logs the start.
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk {
	public enum AdjustEnvironment { Production }

	public enum AdjustLogLevel { Suppress }

	public class AdjustConfig {
		internal readonly string appToken;
		internal readonly AdjustEnvironment environment;
		internal AdjustLogLevel? logLevel;

		public AdjustConfig( string appToken, AdjustEnvironment environment, bool allowSuppressLogLevel ) {
			this.appToken = appToken;
			this.environment = environment;
		}

		public void setLogLevel( AdjustLogLevel logLevel ) {
			this.logLevel = logLevel;
		}
	}

	public static class Adjust {
		public static readonly Dictionary<string, string> sessionCallbackParameters = new Dictionary<string, string>();

		public static void addSessionCallbackParameter( string key, string value ) {
			sessionCallbackParameters[key] = value;
		}

		/// <summary>
		/// In this stub start only writes to the log, while the real SDK starts tracking with the
		/// config's app token and sends these session parameters.
		/// </summary>
		public static void start( AdjustConfig config ) {
			Debug.Log( "Adjust.start: " + config.environment + ", " + sessionCallbackParameters.Count + " session parameters" );
		}
	}
}
