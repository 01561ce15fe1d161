// Stand-in for Unity's UnityEngine.Random (engine not rebuilt): System.Random behind Unity's calls.
namespace UnityEngine {
	public static class Random {
		static System.Random rng = new System.Random();

		public static void InitState( int seed ) {
			rng = new System.Random( seed );
		}

		// As Unity's int form: the upper bound is excluded.
		public static int Range( int min, int max ) {
			return max <= min ? min : rng.Next( min, max );
		}
	}
}
