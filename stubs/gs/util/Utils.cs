// Stand-in for the "gs" client library's gs.util helpers (server not rebuilt).
using gs.log;

namespace gs.util {
	public static class LoggerFactory {
		public static Logger GetLogger<T>() {
			return new Logger( typeof( T ).Name );
		}
	}

	public static class PlatformUtils {
		// The game is built for Android (UNITY_ANDROID).
		public static string GetPlatform() {
			return "android";
		}
	}
}
