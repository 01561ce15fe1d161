/*
 * Lists every theme as a button, in display order, and hands the chosen theme to the game board's
 * theme panel. open activates the panel and builds one ThemeButton prefab per theme under
 * container. close deactivates the panel and destroys those buttons, so each open rebuilds the
 * list from ThemeLoader's current order. Escape or the close button hides the panel and returns to
 * the profile panel. openTheme closes it before showing the theme panel. Start adjusts the layout
 * once, for non-phone screens and for very tall phones.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace com.velvovik.solitaire.ui {
	public class UIAllThemeSelectPanel : MonoBehaviour {

		public Button closeBtn;
		public GameObject panel;
		public GameObject ad;
		public GameObject container;

		private List<UIThemeSelectBrn> themeBtns = new List<UIThemeSelectBrn>();


		// Use this for initialization
		void Start () {
			if(!Utils.isPhone){
				RectTransform panelRect = panel.GetComponent<RectTransform> ();
				panel.transform.localScale = MainGame.UIScale;
				ad.transform.localScale = new Vector3(MainGame.UIScale.x, 1f, 1f);
				ad.GetComponent<RectTransform>().sizeDelta = new Vector3(640f,90f);
				float contentHeight = 413f;
				// With contentHeight 413 this gives (320 - 206.5 - 90) / 0.7 = 33.57, the top offset on
				// non-phone layouts.
				float topOffset = ((320f - contentHeight/2f - 90f)/0.7f);
				float bottomOffset = 120f;
				panelRect.offsetMax = new Vector2(panelRect.offsetMax.x, topOffset);
				panelRect.offsetMin = new Vector2(panelRect.offsetMin.x, -bottomOffset);
			}else{
				double screenRatio = ((double)Screen.height/Screen.width);
				Debug.Log("screenRatio: "+screenRatio);
				// Only screens more than 2.1 times as tall as wide change here: 2400x1080 gives
				// 2.22, so the panel is lowered to y -100 and its bottom offset is zeroed.
				if(screenRatio > 2.1){
					Debug.Log("adjust position");
					Vector3 pos = panel.transform.localPosition;
					pos.y = -100f;
					panel.transform.localPosition = pos;
					RectTransform panelRect = panel.GetComponent<RectTransform> ();
					panelRect.offsetMin = new Vector2(panelRect.offsetMin.x, 0);
				}
			}
		}
		
		// Update is called once per frame
		void Update () {
			// Escape acts only while the close button is active in the hierarchy.
			if(closeBtn.gameObject.activeInHierarchy && Input.GetKeyUp (KeyCode.Escape)){
				OnClose ();
			}
		}

		public void open() {
			this.gameObject.SetActive(true);
			// Re-enables the button that OnClose made non-interactable.
			closeBtn.interactable = true;
			bindUI();
		}

		public void close() {
			this.gameObject.SetActive(false);
			clearButtons();
		}
		
		public void OnClose() {
            UITutorialManager.instance.hide();
			closeBtn.interactable = false;
			close();
			MainGame.instance.gameBoard.showProfilePanel(true);
            MainGame.instance.gameData.playClick();
		}

		public void clearButtons() {
			while(themeBtns.Count > 0) {
				UIThemeSelectBrn brn = themeBtns[0];
				themeBtns.RemoveAt(0);
				Destroy(brn.gameObject);
				brn = null;
			}
		}

		public void bindUI() {
			for(int i=0; i<ThemeLoader.instance.getThemeByDisplayOrder.Count; i++) {
				data.theme.ThemeData theme = ThemeLoader.instance.getThemeByDisplayOrder[i];
				GameObject themeBtnInst = Instantiate(Resources.Load("prefabs/ThemeButton") as GameObject);
				UIThemeSelectBrn themeBtn = themeBtnInst.GetComponent<UIThemeSelectBrn>();
				themeBtn.init (theme);
				themeBtn.transform.SetParent (container.transform);
				themeBtn.transform.localScale = Vector3.one;
				themeBtns.Add(themeBtn);
			}
			// Moves the container back to its origin after it is repopulated.
			container.transform.localPosition = Vector3.zero;
		}

		public void openTheme(int themeId) {
            MainGame.instance.gameData.playClick();
			close ();
			MainGame.instance.gameBoard.showThemePanel (themeId, true, null);
		}

	}
}
