// Stand-in for the "gs" client library's gs.debug.DebugFlags (server not rebuilt): what GS.Debug can do.
namespace gs.debug {
	public enum DebugFlags {
		NVM_RESET
	}
}
