// Stand-in for Unity's UnityEngine.EventSystems handler interfaces (engine not rebuilt): those the game's components implement.
namespace UnityEngine.EventSystems {
	public interface IEventSystemHandler {
	}

	public interface IPointerEnterHandler : IEventSystemHandler {
		void OnPointerEnter( PointerEventData eventData );
	}
}
