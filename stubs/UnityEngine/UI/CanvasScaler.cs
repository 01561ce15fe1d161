// Stand-in for Unity's UnityEngine.UI.CanvasScaler (engine not rebuilt): the canvas scale from the screen size and a reference resolution.
using System;

namespace UnityEngine.UI {
	public class CanvasScaler : EventSystems.UIBehaviour {
		public Vector2 referenceResolution;
		public float matchWidthOrHeight;
		public float scaleFactor = 1f;

		// With a reference resolution: its width and height ratios to the screen, blended in log
		// space by matchWidthOrHeight (0 width, 1 height). Without one: scaleFactor.
		internal float canvasScale() {
			if( referenceResolution.x <= 0f || referenceResolution.y <= 0f ) {
				return scaleFactor;
			}
			double width = Math.Log( Screen.width / referenceResolution.x, 2 );
			double height = Math.Log( Screen.height / referenceResolution.y, 2 );
			return (float)Math.Pow( 2, width + ( height - width ) * matchWidthOrHeight );
		}
	}
}
