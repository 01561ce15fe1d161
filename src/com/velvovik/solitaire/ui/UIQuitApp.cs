/*
 * Confirmation popup for leaving the app that only reports the player's choice. open stores an OK
 * callback and a cancel callback; OnQuit or OnClose calls the matching one, which may be null,
 * before hiding the popup and playing a click. Escape acts as cancel while the close button is
 * active.
 */
using com.velvovik.solitaire.utils;
using UnityEngine;
using UnityEngine.UI;

namespace com.velvovik.solitaire.ui {
	public class UIQuitApp : MonoBehaviour {
		public delegate void OnCancelCallback ();
		public delegate void OnOKCallback ();
		public Button closeBtn;
		public GameObject panel;
		public Text quit;
		public Text no;
		private UIQuitApp.OnOKCallback okCallback;
		private UIQuitApp.OnCancelCallback cancelCallback;
		private void Start () {
			if (!Utils.isPhone) {
				this.panel.transform.localScale = MainGame.UIScalePopup;
			}
		}
		private void Update () {
			if (this.closeBtn.gameObject.activeInHierarchy && Input.GetKeyUp (KeyCode.Escape)) {
				this.OnClose ();
			}
		}
		/// <summary>
		/// These callbacks replace those from any earlier open, and both labels are read from the
		/// dictionary again each time.
		/// </summary>
		public void open (UIQuitApp.OnOKCallback ok, UIQuitApp.OnCancelCallback cancel) {
			this.okCallback = ok;
			this.cancelCallback = cancel;
			this.quit.text = GameDictionary.instance.getKey ("TEXT_QUIT");
			this.no.text = GameDictionary.instance.getKey ("TOOLTIP_SETTINGS_NO");
			base.gameObject.SetActive (true);
			this.closeBtn.interactable = true;
		}
		public void close () {
			base.gameObject.SetActive (false);
		}
		/// <summary>
		/// Cancel path: it turns off the close button first, and open turns it back on.
		/// </summary>
		public void OnClose () {
			this.closeBtn.interactable = false;
			if (this.cancelCallback != null) {
				this.cancelCallback ();
			}
			this.close ();
			MainGame.instance.gameData.playClick ();
		}
		public void OnQuit () {
			if (this.okCallback != null) {
				this.okCallback ();
			}
			this.close ();
			MainGame.instance.gameData.playClick ();
		}
	}
}
