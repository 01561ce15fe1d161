// Stand-in for Unity's UnityEngine.Texture2D (engine not rebuilt): blank art, a size without pixels.
namespace UnityEngine {
	public class Texture2D : Object {
		public int width { get; private set; }
		public int height { get; private set; }

		public Texture2D( int width, int height ) {
			this.width = width;
			this.height = height;
		}
	}
}
