// Stand-in for Unity's UnityEngine.Sprite (engine not rebuilt): blank art, a part of a texture.
namespace UnityEngine {
	public class Sprite : Object {
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }

		public static Sprite Create( Texture2D texture, Rect rect, Vector2 pivot ) {
			Sprite sprite = new Sprite();
			sprite.name = "";
			sprite.texture = texture;
			sprite.rect = rect;
			sprite.pivot = pivot;
			return sprite;
		}
	}
}
