// Stand-in for Unity's UnityEngine.EventSystems event data (engine not rebuilt): what a pointer handler is given; the host or a test builds it.
namespace UnityEngine.EventSystems {
	public class EventSystem : UIBehaviour {
	}

	public class BaseEventData {
		public BaseEventData( EventSystem eventSystem ) {
		}
	}

	public class PointerEventData : BaseEventData {
		public Vector2 position;

		public PointerEventData( EventSystem eventSystem ) : base( eventSystem ) {
		}
	}
}
