// Stand-in for Unity's UnityEngine.UI.Selectable and Button (engine not rebuilt): the interactable switch, and a button's click listeners.
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI {
	public class Selectable : UIBehaviour {
		public bool interactable = true;
		Image m_image;

		// The Image on the same object unless another is set.
		public Image image {
			get { return m_image ? m_image : GetComponent<Image>(); }
			set { m_image = value; }
		}

		// Nothing holds input focus here, so selecting changes nothing.
		public void Select() {
		}
	}

	public class Button : Selectable {
		public class ButtonClickedEvent : UnityEvent {
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}
}
