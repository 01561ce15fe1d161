// Stand-in for Unity's UnityEngine.Canvas and CanvasGroup (engine not rebuilt): nothing is drawn; the scale and alpha are kept for the code that reads them.
using UnityEngine.UI;

namespace UnityEngine {
	public class Canvas : Behaviour {
		float m_scaleFactor = 1f;

		// A CanvasScaler on the same object sets the scale from the screen, as Unity's does.
		public float scaleFactor {
			get {
				CanvasScaler scaler = GetComponent<CanvasScaler>();
				return scaler ? scaler.canvasScale() : m_scaleFactor;
			}
			set { m_scaleFactor = value; }
		}

		// Nothing is laid out or drawn, so there is nothing to bring up to date.
		public static void ForceUpdateCanvases() {
		}
	}

	public class CanvasGroup : Behaviour {
		public float alpha = 1f;
	}
}
