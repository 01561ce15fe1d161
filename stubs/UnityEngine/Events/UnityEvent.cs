// Stand-in for Unity's UnityEngine.Events (engine not rebuilt): UnityAction and UnityEvent, lists of listeners run on Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
	public delegate void UnityAction();

	public delegate void UnityAction<T0>( T0 arg0 );

	public abstract class UnityEventBase {
		internal readonly List<Delegate> listeners = new List<Delegate>();

		public void RemoveAllListeners() {
			listeners.Clear();
		}

		// For Object.Instantiate: the clone's event calls the clones of listeners inside the copied tree.
		internal UnityEventBase copy( Func<object, object> remap ) {
			UnityEventBase clone = (UnityEventBase)Activator.CreateInstance( GetType(), true );
			foreach( Delegate d in listeners ) {
				object target = d.Target is Object ? remap( d.Target ) : d.Target;
				clone.listeners.Add( target == d.Target ? d : Delegate.CreateDelegate( d.GetType(), target, d.Method ) );
			}
			return clone;
		}
	}

	public class UnityEvent : UnityEventBase {
		public void AddListener( UnityAction call ) {
			listeners.Add( call );
		}

		public void RemoveListener( UnityAction call ) {
			listeners.Remove( call );
		}

		public void Invoke() {
			foreach( Delegate d in listeners.ToArray() ) {
				( (UnityAction)d )();
			}
		}
	}

	public class UnityEvent<T0> : UnityEventBase {
		public void AddListener( UnityAction<T0> call ) {
			listeners.Add( call );
		}

		public void RemoveListener( UnityAction<T0> call ) {
			listeners.Remove( call );
		}

		public void Invoke( T0 arg0 ) {
			foreach( Delegate d in listeners.ToArray() ) {
				( (UnityAction<T0>)d )( arg0 );
			}
		}
	}
}
