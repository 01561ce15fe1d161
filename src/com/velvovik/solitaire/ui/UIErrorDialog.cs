/*
 * Popup that shows a title and body looked up in GameDictionary: Set fills both texts and shows
 * it, and the close button or Escape hides it again with a click sound.
 */
using com.velvovik.solitaire.utils;
using UnityEngine;
using UnityEngine.UI;

namespace com.velvovik.solitaire.ui {
	/// <summary>
	/// Message dialog for store and restore results: a title and a body from the dictionary.
	/// </summary>
	public class UIErrorDialog : MonoBehaviour {
		public Button closeBtn;
		public GameObject panel;
		public Text title;
		public Text body;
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
		/// A key the loaded language lacks is shown as given, as getKey returns it unchanged; the
		/// close button is made clickable again after OnClose disabled it.
		/// </summary>
		public void Set (string titleKey, string bodyKey) {
			this.title.text = GameDictionary.instance.getKey (titleKey);
			this.body.text = GameDictionary.instance.getKey (bodyKey);
			base.gameObject.SetActive (true);
			this.closeBtn.interactable = true;
		}
		public void close () {
			base.gameObject.SetActive (false);
		}
		public void OnClose () {
			this.closeBtn.interactable = false;
			this.close ();
			MainGame.instance.gameData.playClick ();
		}
	}
}
