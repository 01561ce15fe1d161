// Stand-in for Unity's UnityEngine.Time (engine not rebuilt): reads the simulated clock that Host.Step advances.
namespace UnityEngine {
	public static class Time {
		internal static double clock;
		internal static double realClock;

		public static float timeScale = 1f;
		public static float deltaTime { get; private set; }
		public static float time { get { return (float)clock; } }
		public static float realtimeSinceStartup { get { return (float)realClock; } }
		public static int frameCount { get { return Host.frame; } }

		internal static void advance( float step ) {
			realClock += step;
			deltaTime = step * timeScale;
			clock += deltaTime;
		}
	}
}
