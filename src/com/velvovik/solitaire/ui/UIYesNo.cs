using com.velvovik.solitaire.utils;
using UnityEngine;
using UnityEngine.UI;

namespace com.velvovik.solitaire.ui {
	/// <summary>
	/// Confirm dialog. The caller supplies what yes and no do, and the texts.
	/// </summary>
	public class UIYesNo : MonoBehaviour {
		public delegate void OnOKCallback ();
		public delegate void OnCancelCallback ();
		public GameObject panel;
		public Text title;
		public Text header;
		public Text yes;
		public Text no;
		public Button yesBtn;
		public Button noBtn;
		private UIYesNo.OnOKCallback okCallback;
		private UIYesNo.OnCancelCallback cancelCallback;
		private void Start () {
			if (!Utils.isPhone) {
				this.panel.transform.localScale = MainGame.UIScalePopup;
			}
		}
		private void Update () {
			if (this.noBtn.gameObject.activeInHierarchy && Input.GetKeyUp (KeyCode.Escape)) {
				this.OnNo ();
			}
		}
		/// <summary>
		/// The texts are shown as given. An empty one shows the default, which asks to confirm a
		/// change that starts a new game: UISettings passes none for its changes.
		/// </summary>
		public void open (UIYesNo.OnOKCallback ok, UIYesNo.OnCancelCallback cancel, string title, string header, string yes, string no) {
			this.okCallback = ok;
			this.cancelCallback = cancel;
			this.title.text = string.IsNullOrEmpty (title) ? GameDictionary.instance.getKey ("TEXT_NEW_GAME") : title;
			this.header.text = string.IsNullOrEmpty (header) ? GameDictionary.instance.getKey ("TEXT_CHANGE_NEW_GAME") : header;
			this.yes.text = string.IsNullOrEmpty (yes) ? GameDictionary.instance.getKey ("TOOLTIP_SETTINGS_YES") : yes;
			this.no.text = string.IsNullOrEmpty (no) ? GameDictionary.instance.getKey ("TOOLTIP_SETTINGS_NO") : no;
			base.gameObject.SetActive (true);
			this.yesBtn.interactable = true;
			this.noBtn.interactable = true;
		}
		public void close () {
			base.gameObject.SetActive (false);
		}
		/// <summary>
		/// Closes before the callback runs, so a callback may open the dialog again.
		/// </summary>
		public void OnYes () {
			UIYesNo.OnOKCallback callback = this.okCallback;
			this.yesBtn.interactable = false;
			this.close ();
			MainGame.instance.gameData.playClick ();
			if (callback != null) {
				callback ();
			}
		}
		/// <summary>
		/// Escape ends up here too, so back counts as no.
		/// </summary>
		public void OnNo () {
			UIYesNo.OnCancelCallback callback = this.cancelCallback;
			this.noBtn.interactable = false;
			this.close ();
			MainGame.instance.gameData.playClick ();
			if (callback != null) {
				callback ();
			}
		}
	}
}
