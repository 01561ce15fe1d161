// Stand-in for Unity's UnityEngine.SystemInfo (engine not rebuilt): a device id, stable for one data folder.
using System;
using System.IO;

namespace UnityEngine {
	public static class SystemInfo {
		public static string deviceUniqueIdentifier {
			get { return keptId( "device-id" ); }
		}

		// A random id made once and kept in a file of persistentDataPath.
		internal static string keptId( string file ) {
			string path = Path.Combine( Application.persistentDataPath, file );
			if( File.Exists( path ) ) {
				return File.ReadAllText( path ).Trim();
			}
			string id = Guid.NewGuid().ToString( "N" );
			File.WriteAllText( path, id );
			return id;
		}
	}
}
