// Stand-in for Unity's UnityEngine.Component and Behaviour (engine not rebuilt): parts of a GameObject, the latter with an enabled switch.
namespace UnityEngine {
	public class Component : Object {
		internal GameObject m_gameObject;

		public GameObject gameObject {
			get { return m_gameObject; }
		}

		public Transform transform {
			get { return m_gameObject.transform; }
		}

		public override string name {
			get { return m_gameObject.name; }
			set { m_gameObject.name = value; }
		}

		public T GetComponent<T>() {
			return m_gameObject.GetComponent<T>();
		}

		public T GetComponentInParent<T>() {
			return m_gameObject.GetComponentInParent<T>();
		}
	}

	public class Behaviour : Component {
		internal bool m_enabled = true;

		// A script gets OnEnable/OnDisable when this changes on an active object.
		public bool enabled {
			get { return m_enabled; }
			set {
				if( m_enabled == value ) {
					return;
				}
				m_enabled = value;
				MonoBehaviour b = this as MonoBehaviour;
				if( b && gameObject.activeInHierarchy ) {
					if( value ) {
						Host.wake( b );
					} else {
						Host.disable( b, false );
					}
				}
			}
		}

		public bool isActiveAndEnabled {
			get { return m_enabled && gameObject.activeInHierarchy; }
		}
	}
}
