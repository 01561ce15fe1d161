/*
 * Lists the languages found in the config's language map. open calls setLanguagePanels, which
 * destroys earlier rows, creates one UILanguageElement per key, sorts them by displayed name and
 * places them under the scroll container with alternating backgrounds. A row click returns through
 * selectLanguage, which switches the game language and closes the panel. Closing also destroys the
 * rows and reopens settings.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Facebook.Unity;
using System.Collections.Generic;
using System;
using com.velvovik.solitaire.data;
using gs.data;
using com.velvovik.soliatire;

namespace com.velvovik.solitaire.ui {

	public class UILanguagesPanel : MonoBehaviour {

		public Button closeBtn;
		public GameObject panel;
		public GameObject ad;
		public GameObject languages;
		public GameObject scrollContainer;
		private List<UILanguageElement> elementList = new List<UILanguageElement>();
		
		void Start () {
			if(!Utils.isPhone) {
				RectTransform dialogRT = panel.GetComponent<RectTransform>();
				panel.transform.localScale = MainGame.UIScale;

				ad.transform.localScale = new Vector3(MainGame.UIScale.x, 1f, 1f);
				ad.GetComponent<RectTransform>().sizeDelta = new Vector3(640f, 90f);

				// position in bottom
				float margin = 413;

				// (320 - 206.5 - 90) / 0.7 ≈ 33.57 goes to the top offset, and 120 to the bottom
				// one.
				float offsetMin = ((320f  - margin / 2f) - 90f) / 0.7f;
				float offsetMax = 120;
 
				dialogRT.offsetMax = new Vector2(dialogRT.offsetMax.x, offsetMin);
				dialogRT.offsetMin = new Vector2(dialogRT.offsetMin.x, -offsetMax);
			} else {
				double screenRatio = ((double)Screen.height) / Screen.width;
				Debug.Log("screenRatio: "+screenRatio);
				// On tall phones, such as 2340 / 1080 ≈ 2.17, the panel moves down to y = -100 and
				// its bottom offset is reset to 0.
				if(screenRatio > 2.1) {
					Debug.Log ("adjust position");
					Vector3 position = panel.transform.localPosition;
					position.y = -100;
					panel.transform.localPosition = position;

					RectTransform uiRT = panel.GetComponent<RectTransform>();
					uiRT.offsetMin = new Vector2(uiRT.offsetMin.x, 0);
				}
			}
		}
		
		public void Update() {	
			// Escape, which Unity also reports for the Android back button, closes the panel only
			// while the close button is active.
			if (closeBtn.gameObject.activeInHierarchy && Input.GetKeyUp(KeyCode.Escape)) {
				// Back button pressed
				OnClose();
			}
		} 

		public void open() {
			this.gameObject.SetActive(true);
			closeBtn.interactable = true; 
			setLanguagePanels();
		}

		public void setLanguagePanels() {
			// Clearing first keeps repeated calls from stacking duplicate rows.
			clearElements();
			
			IDictionary<string, object> config = SolitaireClient.instance.config;
			IDictionary<string, object> state = SolitaireClient.instance.state;
			// Without a language entry the list stays empty.
			if(config.ContainsKey("language")) {
				GameObject prefab = Resources.Load("prefabs/Language") as GameObject;
				IDictionary<string, object> language = config["language"] as IDictionary<string, object>;

				GameObject instance;
				UILanguageElement element;
				foreach(KeyValuePair<string, object> pair in language) {
					instance = GameObject.Instantiate(prefab);
					element = instance.GetComponent<UILanguageElement>();
					// Only the keys are used; the map's values are ignored.
					element.open(pair.Key);
					elementList.Add(element);
				}

				// Sorting by localized text means the order follows the names in the current
				// language, not the keys.
				elementList.Sort(sortLanguages);

				GameObject container;
				int toggleColor = 0;
				for(int i = 0; i < elementList.Count; i++) {
					container = elementList[i].gameObject;
					container.transform.SetParent(scrollContainer.transform);
					container.transform.localPosition = Vector3.zero;
					container.transform.localScale = Vector3.one;
					container.GetComponent<UILanguageElement>().setBGColor(toggleColor);
					// Alternates 0, 1, 0, ... after sorting, so the rows come out striped.
					toggleColor = (toggleColor == 0) ? 1 : 0;
				}
			}
		}

		private int sortLanguages(UILanguageElement a1, UILanguageElement a2) {
			// string.CompareTo orders by the current culture.
			return a1.langName.text.CompareTo(a2.langName.text);
		}

		public void clearElements() {
			while(elementList.Count > 0) {
				UILanguageElement item = elementList[0];
				elementList.RemoveAt(0);
				// Destroy removes the objects at the end of the frame, but the list is emptied
				// right away.
				UnityEngine.Object.Destroy(item.gameObject);
				item = null;
			}
		}

		public void selectLanguage(string langKey) {
			MainGame.instance.switchLanguage(langKey);
			// OnClose also clears the rows; they are rebuilt on the next open.
			OnClose();
		}

		public void close() {
			clearElements();
			this.gameObject.SetActive(false);
		}

		public void OnClose() {
			
			closeBtn.interactable = false; 
			close();

			MainGame.instance.gameData.playClick();
			MainGame.instance.gameBoard.showSettingsPanel(true);
		}
	}
}
