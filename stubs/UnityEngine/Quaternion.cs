// Stand-in for Unity's UnityEngine.Quaternion (engine not rebuilt): a rotation, made from and read back as Euler angles (z, then x, then y).
using System;

namespace UnityEngine {
	public struct Quaternion {
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion( float x, float y, float z, float w ) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity {
			get { return new Quaternion( 0f, 0f, 0f, 1f ); }
		}

		public static Quaternion Euler( Vector3 euler ) {
			double rad = Math.PI / 360.0;
			double sx = Math.Sin( euler.x * rad ), cx = Math.Cos( euler.x * rad );
			double sy = Math.Sin( euler.y * rad ), cy = Math.Cos( euler.y * rad );
			double sz = Math.Sin( euler.z * rad ), cz = Math.Cos( euler.z * rad );
			// qy * qx * qz
			return new Quaternion(
				(float)( cy * sx * cz + sy * cx * sz ),
				(float)( sy * cx * cz - cy * sx * sz ),
				(float)( cy * cx * sz - sy * sx * cz ),
				(float)( cy * cx * cz + sy * sx * sz ) );
		}

		// Angles in [0, 360).
		public Vector3 eulerAngles {
			// This property can only be read here, while Unity's eulerAngles can also be set.
			get {
				if( x == 0f && y == 0f && z == 0f ) {
					return Vector3.zero;
				}
				double m12 = 2.0 * ( y * z - w * x );
				double sinX = Math.Max( -1.0, Math.Min( 1.0, -m12 ) );
				double ax = Math.Asin( sinX ), ay, az;
				if( Math.Abs( sinX ) < 0.9999995 ) {
					ay = Math.Atan2( 2.0 * ( x * z + w * y ), 1.0 - 2.0 * ( x * x + y * y ) );
					az = Math.Atan2( 2.0 * ( x * y + w * z ), 1.0 - 2.0 * ( x * x + z * z ) );
				} else {
					ay = Math.Atan2( -2.0 * ( x * z - w * y ), 1.0 - 2.0 * ( y * y + z * z ) );
					az = 0.0;
				}
				return new Vector3( degrees( ax ), degrees( ay ), degrees( az ) );
			}
		}

		static float degrees( double radians ) {
			float d = (float)( radians * 180.0 / Math.PI % 360.0 );
			if( d < 0f ) {
				d += 360f;
			}
			return d >= 360f ? 0f : d + 0f;
		}
	}
}
