// Stand-in for the "gs" client library's CRM popup, gs.popup (server not rebuilt): a box of a size, place and
// scale that is shown or hidden; nothing is drawn.
using System;

namespace gs.popup {
	public class Popup : IDisposable {
		public event EventHandler<PopupEventArgs> PopupLoadFailed;
		public event EventHandler<PopupEventArgs> onButtonClick;

		readonly int baseWidth;
		readonly int baseHeight;

		public Popup( int width, int height ) {
			baseWidth = width;
			baseHeight = height;
			scale = 1;
		}

		public int x { get; set; }
		public int y { get; set; }
		public double scale { get; set; }
		// The size on screen, at the current scale.
		public int width { get { return (int)( baseWidth * scale ); } }
		public int height { get { return (int)( baseHeight * scale ); } }
		public bool visible { get; private set; }
		public bool disposed { get; private set; }

		public void show() {
			visible = true;
		}

		public void hide() {
			visible = false;
		}

		public void Dispose() {
			visible = false;
			disposed = true;
		}
	}

	// id: the button that was clicked ("purchase", "ok", "click").
	public class PopupEventArgs : EventArgs {
		public string id { get; private set; }

		public PopupEventArgs( string id ) {
			this.id = id;
		}
	}
}
