// Stand-in for Unity's UnityEngine.Object (engine not rebuilt): names, Instantiate, Destroy, and a destroyed object that equals null.
namespace UnityEngine {
	public class Object {
		internal bool destroyed;
		string m_name;

		public virtual string name {
			get { return m_name; }
			set { m_name = value; }
		}

		// A GameObject or component clones its whole object tree; an asset (TextAsset, Sprite...) is copied.
		public static Object Instantiate( Object original ) {
			return Cloner.clone( original, null, null );
		}

		public static T Instantiate<T>( T original ) where T : Object {
			return (T)Cloner.clone( original, null, null );
		}

		public static Object Instantiate( Object original, Vector3 position, Quaternion rotation ) {
			return Cloner.clone( original, position, rotation );
		}

		// At the end of the frame, as Unity does.
		public static void Destroy( Object obj ) {
			if( obj ) {
				Host.destroyLater( obj );
			}
		}

		public static void DestroyImmediate( Object obj ) {
			Host.destroyNow( obj );
		}

		internal Object copy() {
			Object o = (Object)MemberwiseClone();
			o.name = name + "(Clone)";
			return o;
		}

		static bool isNull( Object o ) {
			return ReferenceEquals( o, null ) || o.destroyed;
		}

		public static implicit operator bool( Object o ) {
			return !isNull( o );
		}

		public static bool operator ==( Object a, Object b ) {
			if( isNull( a ) || isNull( b ) ) {
				return isNull( a ) && isNull( b );
			}
			return ReferenceEquals( a, b );
		}

		public static bool operator !=( Object a, Object b ) {
			return !( a == b );
		}

		public override bool Equals( object other ) {
			Object o = other as Object;
			if( ReferenceEquals( o, null ) && !ReferenceEquals( other, null ) ) {
				return false;
			}
			return this == o;
		}

		public override int GetHashCode() {
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode( this );
		}

		public override string ToString() {
			return name + " (" + GetType().FullName + ")";
		}
	}
}
