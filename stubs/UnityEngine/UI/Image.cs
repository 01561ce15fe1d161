// Stand-in for Unity's UnityEngine.UI.Image (engine not rebuilt): the sprite it would show and how much of it.
namespace UnityEngine.UI {
	public class Image : Graphic {
		public Sprite sprite;
		public float fillAmount = 1f;
	}
}
