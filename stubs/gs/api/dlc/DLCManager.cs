// Stand-in for the "gs" client library's downloadable-content manager, gs.api.dlc (server not rebuilt):
// the stand-in server offers no downloadable content, so starting it finds nothing to fetch.
namespace gs.api.dlc {
	public class DLCManager {
		public bool started { get; private set; }

		public void Start() {
			started = true;
			UnityEngine.Debug.Log( "[gs] DLC started: no downloadable content" );
		}
	}
}
