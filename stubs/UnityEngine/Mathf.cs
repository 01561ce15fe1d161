// Stand-in for Unity's UnityEngine.Mathf (engine not rebuilt): float maths over System.Math.
using System;

namespace UnityEngine {
	public static class Mathf {
		public static int Max( int a, int b ) {
			return Math.Max( a, b );
		}

		/// <summary>
		/// Here Max(NaN, 1) gives NaN, while Unity's Mathf.Max gives 1.
		/// </summary>
		public static float Max( float a, float b ) {
			return Math.Max( a, b );
		}

		public static int Min( int a, int b ) {
			return Math.Min( a, b );
		}

		public static float Min( float a, float b ) {
			return Math.Min( a, b );
		}

		public static float Ceil( float f ) {
			return (float)Math.Ceiling( f );
		}

		public static float Abs( float f ) {
			return Math.Abs( f );
		}

		public static float Sin( float f ) {
			return (float)Math.Sin( f );
		}

		public static float Cos( float f ) {
			return (float)Math.Cos( f );
		}
	}
}
