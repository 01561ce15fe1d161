// Stand-in for Unity's UnityEngine.UI.Text (engine not rebuilt): the string it would show.
namespace UnityEngine.UI {
	public class Text : Graphic {
		public string text = "";
	}
}
