// Stand-in for Unity's UnityEngine.Resources (engine not rebuilt): the host's prefabs, TextAssets from the output's Resources folder, blank art for the rest.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public static class Resources {
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>( StringComparer.OrdinalIgnoreCase );
		static readonly string[] textExtensions = { ".json", ".txt", ".bytes" };

		public static Object Load( string path ) {
			return load( path, typeof( Object ) );
		}

		public static T Load<T>( string path ) where T : Object {
			return load( path, typeof( T ) ) as T;
		}

		internal static void addPrefab( string path, GameObject prefab ) {
			loaded[path] = prefab;
		}

		// The same object for the same path, as Unity gives.
		static Object load( string path, Type type ) {
			Object found;
			if( loaded.TryGetValue( path, out found ) && found && type.IsInstanceOfType( found ) ) {
				return found;
			}
			found = null;
			string name = Path.GetFileName( path );
			if( type.IsAssignableFrom( typeof( TextAsset ) ) ) {
				foreach( string extension in textExtensions ) {
					string file = Path.Combine( AppContext.BaseDirectory, "Resources", path + extension );
					if( File.Exists( file ) ) {
						found = new TextAsset( File.ReadAllBytes( file ) );
						break;
					}
				}
			} else if( type == typeof( Sprite ) ) {
				// Any path gives a blank 64 by 64 sprite here, while Unity returns null for a path
				// with no asset.
				found = Sprite.Create( new Texture2D( 64, 64 ), new Rect( 0f, 0f, 64f, 64f ), new Vector2( 0.5f, 0.5f ) );
			} else if( type == typeof( Texture2D ) ) {
				found = new Texture2D( 64, 64 );
			} else if( type == typeof( AudioClip ) ) {
				found = AudioClip.Create( name, 0, 1, 44100, false );
			}
			if( found ) {
				found.name = name;
				loaded[path] = found;
			}
			return found;
		}
	}
}
