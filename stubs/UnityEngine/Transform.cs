// Stand-in for Unity's UnityEngine.Transform (engine not rebuilt): the object tree; a world value is the parent's plus the local one (no parent scale or rotation applied).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		Transform m_parent;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 localEulerAngles;

		public Transform parent {
			get { return m_parent; }
		}

		public Vector3 position {
			get { return m_parent == null ? localPosition : m_parent.position + localPosition; }
			set { localPosition = m_parent == null ? value : value - m_parent.position; }
		}

		Vector3 eulerAngles {
			get { return m_parent == null ? localEulerAngles : m_parent.eulerAngles + localEulerAngles; }
			set { localEulerAngles = m_parent == null ? value : value - m_parent.eulerAngles; }
		}

		public Quaternion rotation {
			get { return Quaternion.Euler( eulerAngles ); }
			set { eulerAngles = value.eulerAngles; }
		}

		public int childCount {
			get { return children.Count; }
		}

		public Transform GetChild( int index ) {
			return children[index];
		}

		// A child by name, or by a path of names such as "Panel/Image".
		public Transform Find( string name ) {
			Transform t = this;
			foreach( string part in name.Split( '/' ) ) {
				t = t.children.Find( c => c.gameObject.name == part );
				if( t == null ) {
					return null;
				}
			}
			return t;
		}

		// Over a copy, so the loop may move or destroy children.
		public IEnumerator GetEnumerator() {
			return children.ToArray().GetEnumerator();
		}

		public void SetParent( Transform parent ) {
			SetParent( parent, true );
		}

		public void SetParent( Transform parent, bool worldPositionStays ) {
			Vector3 p = position;
			Vector3 e = eulerAngles;
			bool was = gameObject.activeInHierarchy;
			detach();
			if( parent ) {
				attachTo( parent );
			}
			if( worldPositionStays ) {
				position = p;
				eulerAngles = e;
			}
			if( gameObject.activeInHierarchy != was ) {
				Host.activeChanged( gameObject, !was );
			}
		}

		internal void detach() {
			if( m_parent != null ) {
				m_parent.children.Remove( this );
				m_parent = null;
			}
		}

		internal void attachTo( Transform parent ) {
			m_parent = parent;
			parent.children.Add( this );
		}

		// AddComponent<RectTransform> and UI components turn the object's Transform into a RectTransform in place.
		internal void becomeRect() {
			RectTransform rect = new RectTransform();
			rect.m_gameObject = gameObject;
			rect.localPosition = localPosition;
			rect.localScale = localScale;
			rect.localEulerAngles = localEulerAngles;
			rect.children = children;
			foreach( Transform child in children ) {
				child.m_parent = rect;
			}
			if( m_parent != null ) {
				rect.m_parent = m_parent;
				m_parent.children[m_parent.children.IndexOf( this )] = rect;
			}
			gameObject.components[0] = rect;
			destroyed = true;
		}
	}
}
