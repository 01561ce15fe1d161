/*
 * Shows the game rules in an embedded web view. open activates the panel and calls initWebView,
 * which creates the view only on first use and sets its top margin from the view's screen
 * position. It then picks the rules address for the current language from config and starts
 * loadUrl. loadUrl loads http addresses directly, and copies other paths from streaming assets to
 * persistent storage before loading them as files. OnClose hides the view and returns to the
 * settings panel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using com.velvovik.soliatire;
using System.Collections.Generic;
using System.IO;
using gs.data;

namespace com.velvovik.solitaire.ui {

	public class UIInfoPanel : MonoBehaviour {

		public Button closeBtn;
		public GameObject panel;

		private string Url = "http://www.solitaire-rules.example/solitaire-rules-en/";
		public WebViewObject webViewObject;

		void Start () {
			if(!Utils.isPhone) {
				RectTransform dialogRT = panel.GetComponent<RectTransform>();
				panel.transform.localScale = MainGame.UIScale;
 
				// position in bottom
				float margin = 413;

				// (320 - 206.5 - 90) / 0.7 ≈ 33.57 becomes the top offset, and 120 the bottom one.
				float offsetMin = ((320f  - margin / 2f) - 90f) / 0.7f;
				float offsetMax = 120;
 
				dialogRT.offsetMax = new Vector2(dialogRT.offsetMax.x, offsetMin);
				dialogRT.offsetMin = new Vector2(dialogRT.offsetMin.x, -offsetMax);
			} else {
				double screenRatio = ((double)Screen.height) / Screen.width;
				Debug.Log("screenRatio: "+screenRatio);
				// A height-to-width ratio above 2.1, such as 2340 / 1080 ≈ 2.17, moves the panel
				// down to y = -100.
				if(screenRatio > 2.1) {
					Debug.Log ("adjust position");
					Vector3 position = panel.transform.localPosition;
					position.y = -100;
					panel.transform.localPosition = position;
				}
			}
		}
		private bool inited = false;
		private void initWebView() {
			// The distance from the top of the screen to the view's position, used as its top
			// margin.
			int reference = (int)(Screen.height - webViewObject.transform.position.y);
			Debug.Log("Reference Point: "+reference);
			// Init runs once per panel instance; later opens only reload the page.
			if(!inited) {
				Debug.Log ("Info Panel: init");
				inited = true;
				webViewObject.Init (
					(msg) => {
						Debug.Log(string.Format("CallFromJS[{0}]", msg));
	                },
					false,
					"Mozilla/5.0 (iPhone; CPU iPhone OS 7_1_2 like Mac OS X) AppleWebKit/537.51.2 (KHTML, like Gecko) Version/7.0 Mobile/11D257 Safari/9537.53",
					(msg) => {
						Debug.Log(string.Format("CallOnError[{0}]", msg));
					},
					(msg) => {
						Debug.Log(string.Format("CallOnLoaded[{0}]", msg));
					},
		            true
			);
				if(Utils.isPhone) {
					double screenRatio = ((double)Screen.height) / Screen.width;
					Debug.Log("screenRatio: "+screenRatio);
					if(screenRatio > 2.1) {
						Debug.Log ("adjust position");
						// Adds 80 so the view lines up with the panel that Start moved down on
						// tall phones.
						reference += 80;
					}
				}
				webViewObject.SetMargins(0, reference, 0, 0);
				webViewObject.SetVisibility(true);
			}

			IDictionary<string, object> rules = Data.Opt<IDictionary<string, object>>(SolitaireClient.instance.config, "rules", null);
			// Falls back to the default address when the current language has no entry.
			Url = Data.Opt<string>(rules, SolitairePrefs.language, "http://www.solitaire-rules.example/solitaire-rules-en/");

			Debug.Log("calling loadUrl: "+Url);
			StartCoroutine(loadUrl());
		}

		IEnumerator loadUrl() {
			Debug.Log("loadUrl: "+Url);
			// Addresses starting with http are loaded directly, with spaces encoded as %20.
			if (Url.StartsWith("http"))
			{
				webViewObject.LoadURL(Url.Replace(" ", "%20"));
			}
			else
			{
				// Each extension replaces .html in the name, so rules.html also copies rules.jpg
				// first; .html must come last because loading it ends the loop.
				string[] exts = new string[]{
					".jpg",
					".html"  // should be last
				};
				foreach (var ext in exts)
				{
					string url = Url.Replace(".html", ext);
					string src = System.IO.Path.Combine(Application.streamingAssetsPath, url);
					string dst = System.IO.Path.Combine(Application.persistentDataPath, url);
					byte[] result = null;
					// Paths that look like URLs, as streaming assets do on Android, cannot be read
					// with File and go through WWW instead.
					if (src.Contains("://"))
					{  // for Android
						var www = new WWW(src);
						yield return www;
						result = www.bytes;
					}
					else
					{
						result = System.IO.File.ReadAllBytes(src);
					}
					System.IO.File.WriteAllBytes(dst, result);
					if (ext == ".html")
					{
						webViewObject.LoadURL("file://" + dst.Replace(" ", "%20"));
						break;
					}
				}
			}
			yield break;
		}

		void Update () {
		}

		public void open() {
			Debug.Log ("Info Panel: Open");
			this.gameObject.SetActive(true);
			closeBtn.interactable = true;

			initWebView();
			webViewObject.SetVisibility(true);
		}

		public void close() {
			this.gameObject.SetActive(false);
		}

		public void OnClose() {
			// Hidden before the panel is deactivated; open shows the view again.
			webViewObject.SetVisibility(false);
			MainGame.instance.gameBoard.showSettingsPanel(true);
			MainGame.instance.gameData.playClick();
			closeBtn.interactable = false; 
			close();
		}
	}
}
