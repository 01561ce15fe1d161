// Stand-in for Unity's UnityEngine.Application (engine not rebuilt): the data folders, language, URLs and quitting, set by the host.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public static class Application {
		public delegate void AdvertisingIdentifierCallback( string advertisingId, bool trackingEnabled, string errorMsg );

		static string m_persistentDataPath = Path.Combine( Path.GetTempPath(), "solitaire-persistent" );

		// Set by the host; made on first use. PlayerPrefs and the device id live here.
		public static string persistentDataPath {
			get {
				Directory.CreateDirectory( m_persistentDataPath );
				return m_persistentDataPath;
			}
			set { m_persistentDataPath = value; }
		}

		public static string streamingAssetsPath { get; set; } = Path.Combine( AppContext.BaseDirectory, "StreamingAssets" );

		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

		// What OpenURL was asked to open, oldest first.
		public static readonly List<string> openedURLs = new List<string>();

		public static void OpenURL( string url ) {
			openedURLs.Add( url );
			Debug.Log( "Application.OpenURL: " + url );
		}

		public static void Quit() {
			Debug.Log( "Application.Quit" );
			Host.quit = true;
		}

		// Answers on the next frame with an id kept in the data folder.
		public static bool RequestAdvertisingIdentifierAsync( AdvertisingIdentifierCallback callback ) {
			string id = SystemInfo.keptId( "advertising-id" );
			Host.NextFrame( () => callback( id, true, null ) );
			return true;
		}
	}
}
