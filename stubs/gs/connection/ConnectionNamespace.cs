// Stand-in for the "gs" client library's gs.connection namespace (server not rebuilt): SolitaireClient imports
// it but names none of its types; this holder only makes the namespace exist.
namespace gs.connection {
	public static class ConnectionNamespace {
	}
}
