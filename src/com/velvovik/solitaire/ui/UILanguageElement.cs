/*
 * One row of the language list. open shows the localized name for a language key and marks the
 * current language with a checkmark and disabled buttons; OnClick asks the languages panel to
 * switch to any other language.
 */
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using com.velvovik.solitaire.utils;

namespace com.velvovik.solitaire.ui {
	public class UILanguageElement : MonoBehaviour {

		public GameObject imgBG1;
		public GameObject imgBG2;
		public Text langName;
		public GameObject checkmark;

		private string langKey { get; set; }

		void Start () {
		}

		public void open(string lang) {

			langKey = lang;
			string key = "TEXT_LANG_" + langKey;
			langName.text = GameDictionary.instance.getKey(key);

			bool isSelectedLanguage = langKey == SolitairePrefs.language;
			checkmark.SetActive(isSelectedLanguage);
			imgBG1.GetComponent<Button>().interactable = !isSelectedLanguage;
			imgBG2.GetComponent<Button>().interactable = !isSelectedLanguage;
		}

		public void setBGColor(int toggleColor) {
			// Exactly one background is active: toggleColor 0 shows imgBG1, and any other value
			// shows imgBG2.
			imgBG1.SetActive(toggleColor == 0);
			imgBG2.SetActive(!imgBG1.activeSelf);
		}

		public void OnClick() {
			if(this.langKey != SolitairePrefs.language) {
				MainGame.instance.gameBoard.languagesPanel.selectLanguage(langKey);
			}
		}
	}
}
