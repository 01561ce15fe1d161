// Stand-in for Unity's UnityEngine.RectTransform (engine not rebuilt): a Transform with a size, a pivot and anchor offsets (anchors at one point).
namespace UnityEngine {
	public class RectTransform : Transform {
		public Vector2 sizeDelta;
		public Vector2 pivot = new Vector2( 0.5f, 0.5f );

		public Vector2 anchoredPosition {
			get { return localPosition; }
			set { localPosition = new Vector3( value.x, value.y, localPosition.z ); }
		}

		// The corners relative to the anchor: setting one keeps the other where it is.
		public Vector2 offsetMin {
			get { return new Vector2( anchoredPosition.x - sizeDelta.x * pivot.x, anchoredPosition.y - sizeDelta.y * pivot.y ); }
			set { setCorners( value, offsetMax ); }
		}

		public Vector2 offsetMax {
			get { return new Vector2( anchoredPosition.x + sizeDelta.x * ( 1f - pivot.x ), anchoredPosition.y + sizeDelta.y * ( 1f - pivot.y ) ); }
			set { setCorners( offsetMin, value ); }
		}

		void setCorners( Vector2 min, Vector2 max ) {
			sizeDelta = new Vector2( max.x - min.x, max.y - min.y );
			anchoredPosition = new Vector2( min.x + sizeDelta.x * pivot.x, min.y + sizeDelta.y * pivot.y );
		}
	}
}
