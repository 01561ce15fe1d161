// Stand-in for Unity's UnityEngine.Vector2 (engine not rebuilt): a point or size in 2D.
using System;

namespace UnityEngine {
	/// <summary>
	/// Unity's Vector2 has an approximate ==; this struct defines no == or != operator.
	/// </summary>
	public struct Vector2 {
		public float x;
		public float y;

		public Vector2( float x, float y ) {
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero {
			get { return new Vector2( 0f, 0f ); }
		}

		public static Vector2 operator +( Vector2 a, Vector2 b ) {
			return new Vector2( a.x + b.x, a.y + b.y );
		}

		public static Vector2 operator -( Vector2 a, Vector2 b ) {
			return new Vector2( a.x - b.x, a.y - b.y );
		}

		public static Vector2 operator *( Vector2 a, float d ) {
			return new Vector2( a.x * d, a.y * d );
		}

		public static Vector2 operator /( Vector2 a, float d ) {
			return new Vector2( a.x / d, a.y / d );
		}

		public override string ToString() {
			return "(" + x.ToString( "F1" ) + ", " + y.ToString( "F1" ) + ")";
		}
	}
}
