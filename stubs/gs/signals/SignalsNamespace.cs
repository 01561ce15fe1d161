// Stand-in for the "gs" client library's gs.signals namespace (server not rebuilt): UINewGame imports it but
// names none of its types; this holder only makes the namespace exist.
namespace gs.signals {
	public static class SignalsNamespace {
	}
}
