// Stand-in for the Unity player (engine not rebuilt): the simulated clock and the player loop, driven by the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {
	public static class Host {
		public static float frameStep = 1f / 60f;
		public static int frame;
		public static bool quit;
		public static event Action onFrame;

		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly List<Action> nextFrame = new List<Action>();
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

		// Each frame: the clock, the queued actions, Start, Update, coroutines, onFrame, then the
		// objects that Destroy marked during the frame.
		public static void Step( int frames = 1 ) {
			for( int i = 0; i < frames; i++ ) {
				frame++;
				Time.advance( frameStep );
				Input.beginFrame();
				Action[] actions;
				lock( nextFrame ) {
					actions = nextFrame.ToArray();
					nextFrame.Clear();
				}
				foreach( Action a in actions ) {
					run( a );
				}
				MonoBehaviour[] list = behaviours.ToArray();
				foreach( MonoBehaviour b in list ) {
					if( b.enabledState && !b.started ) {
						b.started = true;
						send( b, "Start" );
					}
				}
				// One enabled during this frame's Updates gets its first Update in the next frame.
				foreach( MonoBehaviour b in Array.FindAll( list, m => m.enabledState && m.started ) ) {
					if( b.enabledState ) {
						send( b, "Update" );
					}
				}
				foreach( Coroutine c in coroutines.ToArray() ) {
					c.resumeIfReady();
				}
				coroutines.RemoveAll( c => c.done );
				if( onFrame != null ) {
					foreach( Delegate d in onFrame.GetInvocationList() ) {
						run( (Action)d );
					}
				}
				Input.endFrame();
				Object[] dead = toDestroy.ToArray();
				toDestroy.Clear();
				foreach( Object o in dead ) {
					destroyNow( o );
				}
			}
		}

		public static void RunFor( float seconds ) {
			double end = Time.realClock + seconds - 1e-6;
			while( Time.realClock < end ) {
				Step();
			}
		}

		public static bool RunUntil( Func<bool> done, float maxSeconds = 30f ) {
			double end = Time.realClock + maxSeconds;
			while( !done() ) {
				if( Time.realClock >= end ) {
					return false;
				}
				Step();
			}
			return true;
		}

		// Thread-safe: the action runs at the start of the next frame.
		public static void NextFrame( Action a ) {
			lock( nextFrame ) {
				nextFrame.Add( a );
			}
		}

		// The key reads as down, held and up during the next frame only.
		public static void PressKey( KeyCode key ) {
			Input.press( key );
		}

		// A prefab asset: nothing under it gets messages until Object.Instantiate clones it into the scene.
		public static GameObject CreatePrefab( string resourcesPath, string name = null ) {
			GameObject prefab = new GameObject( name ?? Path.GetFileName( resourcesPath ) );
			prefab.isPrefabAsset = true;
			Resources.addPrefab( resourcesPath, prefab );
			return prefab;
		}

		static void run( Action a ) {
			try {
				a();
			} catch( Exception e ) {
				Debug.LogException( e );
			}
		}

		internal static void register( MonoBehaviour b ) {
			behaviours.Add( b );
		}

		// Awake once, then OnEnable when the behaviour is enabled on an active object.
		internal static void wake( MonoBehaviour b ) {
			if( !b.awoken ) {
				b.awoken = true;
				send( b, "Awake" );
			}
			if( b && b.enabled && !b.enabledState && b.gameObject.activeInHierarchy ) {
				b.enabledState = true;
				send( b, "OnEnable" );
			}
		}

		internal static void disable( MonoBehaviour b, bool stopCoroutines ) {
			if( b.enabledState ) {
				b.enabledState = false;
				send( b, "OnDisable" );
			}
			if( stopCoroutines ) {
				stopCoroutinesOf( b, null );
			}
		}

		// Called when go's activeInHierarchy has changed.
		internal static void activeChanged( GameObject go, bool active ) {
			if( active ) {
				activateTree( go );
			} else {
				deactivateTree( go );
			}
		}

		internal static void activateTree( GameObject go ) {
			if( !go.activeInHierarchy ) {
				return;
			}
			foreach( Component c in go.components.ToArray() ) {
				MonoBehaviour b = c as MonoBehaviour;
				if( b ) {
					wake( b );
				}
			}
			foreach( Transform child in go.transform ) {
				activateTree( child.gameObject );
			}
		}

		static void deactivateTree( GameObject go ) {
			foreach( Component c in go.components.ToArray() ) {
				MonoBehaviour b = c as MonoBehaviour;
				if( b ) {
					disable( b, true );
				}
			}
			foreach( Transform child in go.transform ) {
				deactivateTree( child.gameObject );
			}
		}

		internal static void stopCoroutinesOf( MonoBehaviour owner, string methodName ) {
			foreach( Coroutine c in coroutines ) {
				if( ReferenceEquals( c.owner, owner ) && ( methodName == null || c.methodName == methodName ) ) {
					c.done = true;
				}
			}
		}

		internal static void destroyLater( Object o ) {
			if( !toDestroy.Contains( o ) ) {
				toDestroy.Add( o );
			}
		}

		internal static void destroyNow( Object o ) {
			if( !o ) {
				return;
			}
			GameObject go = o as GameObject;
			Component component = o as Component;
			if( go ) {
				foreach( GameObject g in tree( go ) ) {
					foreach( Component c in g.components ) {
						goodbye( c );
					}
				}
				go.transform.detach();
				foreach( GameObject g in tree( go ) ) {
					foreach( Component c in g.components ) {
						c.destroyed = true;
					}
					g.destroyed = true;
				}
			} else if( component is Transform ) {
				Debug.LogError( "Destroying the transform component is not permitted. Destroy the GameObject instead." );
			} else if( component ) {
				goodbye( component );
				component.gameObject.components.Remove( component );
				component.destroyed = true;
			} else {
				o.destroyed = true;
			}
		}

		static void goodbye( Component c ) {
			MonoBehaviour b = c as MonoBehaviour;
			if( b ) {
				disable( b, true );
				if( b.awoken ) {
					send( b, "OnDestroy" );
				}
				behaviours.Remove( b );
			}
		}

		static List<GameObject> tree( GameObject go ) {
			List<GameObject> all = new List<GameObject>();
			all.Add( go );
			for( int i = 0; i < all.Count; i++ ) {
				foreach( Transform child in all[i].transform ) {
					all.Add( child.gameObject );
				}
			}
			return all;
		}

		// Messages are found by name at any access level, as Unity does; exceptions are logged.
		internal static void send( MonoBehaviour b, string message ) {
			MethodInfo m = findMessage( b.GetType(), message );
			if( m == null ) {
				return;
			}
			try {
				// Any message method that returns an IEnumerator is started as a coroutine here,
				// whereas Unity allows this for Start but not for Awake or Update.
				object result = m.Invoke( b, null );
				System.Collections.IEnumerator routine = result as System.Collections.IEnumerator;
				if( routine != null ) {
					b.StartCoroutine( routine );
				}
			} catch( TargetInvocationException e ) {
				Debug.LogException( e.InnerException );
			}
		}

		internal static MethodInfo findMessage( Type type, string name ) {
			MethodInfo m;
			if( messages.TryGetValue( ( type, name ), out m ) ) {
				return m;
			}
			for( Type t = type; m == null && t != null && t != typeof( MonoBehaviour ); t = t.BaseType ) {
				m = t.GetMethod( name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null );
			}
			messages[( type, name )] = m;
			return m;
		}
	}
}
