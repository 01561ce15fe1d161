// Stand-in for Unity's UnityEngine.PlayerPrefs (engine not rebuilt): keys kept in a JSON file in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
	public static class PlayerPrefs {
		class Store {
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static Store m_store;
		static string loadedFrom;

		static string file {
			get { return Path.Combine( Application.persistentDataPath, "PlayerPrefs.json" ); }
		}

		// Read again whenever the host points persistentDataPath at another folder.
		static Store store {
			get {
				string path = file;
				if( path != loadedFrom ) {
					loadedFrom = path;
					m_store = File.Exists( path ) ? JsonSerializer.Deserialize<Store>( File.ReadAllText( path ) ) : new Store();
				}
				return m_store;
			}
		}

		public static bool HasKey( string key ) {
			return store.ints.ContainsKey( key ) || store.strings.ContainsKey( key );
		}

		public static int GetInt( string key, int defaultValue = 0 ) {
			int value;
			return store.ints.TryGetValue( key, out value ) ? value : defaultValue;
		}

		public static void SetInt( string key, int value ) {
			store.strings.Remove( key );
			store.ints[key] = value;
			// Each set writes the file at once, while Unity keeps changes in memory until Save or
			// quit.
			Save();
		}

		public static string GetString( string key, string defaultValue = "" ) {
			string value;
			return store.strings.TryGetValue( key, out value ) ? value : defaultValue;
		}

		public static void SetString( string key, string value ) {
			store.ints.Remove( key );
			store.strings[key] = value;
			Save();
		}

		public static void DeleteKey( string key ) {
			store.ints.Remove( key );
			store.strings.Remove( key );
			Save();
		}

		public static void Save() {
			File.WriteAllText( file, JsonSerializer.Serialize( store ) );
		}
	}
}
