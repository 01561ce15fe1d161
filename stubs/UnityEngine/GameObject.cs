// Stand-in for Unity's UnityEngine.GameObject (engine not rebuilt): a named, activatable holder of components with a Transform.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool isPrefabAsset;
		bool m_active = true;

		public GameObject() : this( "New Game Object" ) {
		}

		public GameObject( string name ) : this( name, new Transform(), true ) {
		}

		// A RectTransform among the types replaces the Transform, as for a UI object.
		public GameObject( string name, params Type[] components ) : this( name ) {
			foreach( Type t in components ) {
				AddComponent( t );
			}
		}

		internal GameObject( string name, Transform transform, bool active ) {
			this.name = name;
			m_active = active;
			attach( transform );
		}

		public GameObject gameObject {
			get { return this; }
		}

		public Transform transform {
			get { return (Transform)components[0]; }
		}

		public bool activeSelf {
			get { return m_active; }
		}

		// Active itself and through every parent, and in the scene (a prefab asset is not).
		public bool activeInHierarchy {
			get {
				if( destroyed ) {
					return false;
				}
				for( Transform t = transform; ; t = t.parent ) {
					if( !t.gameObject.m_active ) {
						return false;
					}
					if( t.parent == null ) {
						return !t.gameObject.isPrefabAsset;
					}
				}
			}
		}

		public void SetActive( bool value ) {
			if( value == m_active ) {
				return;
			}
			bool was = activeInHierarchy;
			m_active = value;
			if( activeInHierarchy != was ) {
				Host.activeChanged( this, !was );
			}
		}

		public T GetComponent<T>() {
			foreach( Component c in components ) {
				if( c is T ) {
					return (T)(object)c;
				}
			}
			return default( T );
		}

		public T GetComponentInParent<T>() {
			for( Transform t = transform; t != null; t = t.parent ) {
				T found = t.gameObject.GetComponent<T>();
				if( found != null ) {
					return found;
				}
			}
			return default( T );
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent( typeof( T ) );
		}

		// UI components need a RectTransform: the plain Transform is replaced by one, as Unity does.
		public Component AddComponent( Type type ) {
			if( typeof( Transform ).IsAssignableFrom( type ) ) {
				if( type == typeof( RectTransform ) && !( transform is RectTransform ) ) {
					transform.becomeRect();
				}
				return transform;
			}
			if( ( typeof( UIBehaviour ).IsAssignableFrom( type ) || type == typeof( Canvas ) ) && !( transform is RectTransform ) ) {
				transform.becomeRect();
			}
			Component c = (Component)Activator.CreateInstance( type, true );
			attach( c );
			MonoBehaviour b = c as MonoBehaviour;
			if( b ) {
				Host.register( b );
				if( activeInHierarchy ) {
					Host.wake( b );
				}
			}
			return c;
		}

		internal void attach( Component c ) {
			c.m_gameObject = this;
			components.Add( c );
		}
	}
}
