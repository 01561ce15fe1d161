// Stand-in for Unity's UnityEngine.AssetBundle (engine not rebuilt): the bundle format is the engine's, so a bundle made from bytes holds no assets.
namespace UnityEngine {
	public class AssetBundle : Object {
		public static AssetBundle LoadFromMemory( byte[] binary ) {
			if( binary == null || binary.Length == 0 ) {
				return null;
			}
			AssetBundle bundle = new AssetBundle();
			bundle.name = "";
			return bundle;
		}

		public string[] GetAllAssetNames() {
			return new string[0];
		}

		public Object LoadAsset( string name ) {
			return null;
		}

		// The bundle is gone; what was instantiated from it stays.
		public void Unload( bool unloadAllLoadedObjects ) {
			destroyed = true;
		}
	}
}
