// Stand-in for Unity's UnityEngine.MonoBehaviour (engine not rebuilt): a script that gets the player loop's messages and runs coroutines.
using System.Collections;
using System.Reflection;

namespace UnityEngine {
	public class MonoBehaviour : Behaviour {
		internal bool awoken;
		internal bool enabledState;
		internal bool started;

		public Coroutine StartCoroutine( IEnumerator routine ) {
			if( !canStart() ) {
				return null;
			}
			return Coroutine.start( this, routine, null );
		}

		// The method is found by name at any access level; it takes value if it has a parameter.
		public Coroutine StartCoroutine( string methodName, object value = null ) {
			MethodInfo m = null;
			for( System.Type t = GetType(); m == null && t != typeof( MonoBehaviour ); t = t.BaseType ) {
				m = t.GetMethod( methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly );
			}
			if( m == null ) {
				Debug.LogError( "Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name );
				return null;
			}
			if( !canStart() ) {
				return null;
			}
			object[] args = m.GetParameters().Length == 1 ? new object[] { value } : null;
			return Coroutine.start( this, (IEnumerator)m.Invoke( this, args ), methodName );
		}

		public void StopCoroutine( string methodName ) {
			Host.stopCoroutinesOf( this, methodName );
		}

		bool canStart() {
			if( !gameObject.activeInHierarchy ) {
				Debug.LogError( "Coroutine couldn't be started because the game object '" + name + "' is inactive!" );
				return false;
			}
			return true;
		}
	}
}
