// Stand-in for Unity's UnityEngine.UI.Graphic (engine not rebuilt): a UI element's colour and rect; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public class Graphic : UIBehaviour {
		public Color color = Color.white;
		public bool raycastTarget = true;

		public RectTransform rectTransform {
			get { return transform as RectTransform; }
		}
	}
}
