// Stand-in for Unity's UnityEngine.UI.ScrollRect (engine not rebuilt): the scroll position, 1 at the top and 0 at the bottom.
namespace UnityEngine.UI {
	public class ScrollRect : EventSystems.UIBehaviour {
		public float verticalNormalizedPosition = 1f;
	}
}
