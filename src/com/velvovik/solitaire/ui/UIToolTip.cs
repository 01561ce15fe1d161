/*
 * A popup that shows a title and a description. open activates it and looks up both strings as
 * keys in GameDictionary, so callers pass keys rather than display text. On non-phone devices,
 * Start scales the panel to the popup UI scale.
 */
using UnityEngine;
using UnityEngine.UI;
using com.velvovik.solitaire;
using com.velvovik.solitaire.utils;
using GameAnalyticsSDK;


namespace com.velvovik.solitaire.ui
{
    public class UIToolTip : MonoBehaviour
    {
        #region public members

        public Button closeBtn;
        public GameObject panel;
        public Text title;
        public Text description;
        #endregion

        #region standard methods

        void Start()
        {
            if (!Utils.isPhone)
            {
                panel.transform.localScale = MainGame.UIScalePopup;
            }
        }

        // Update is called once per frame
        void Update()
        {

        }
        #endregion

        #region custom methods

        public void open(string title, string description)
        {
            gameObject.SetActive(true);
            // Re-enabled here because OnClose disables it before closing.
            closeBtn.interactable = true;
            this.title.text = GameDictionary.instance.getKey(title);
            this.description.text = GameDictionary.instance.getKey(description);

        }

        public void close()
        {
            gameObject.SetActive(false);
        }

        #region button eents
        public void OnClose()
        {
            // The button is disabled before the popup hides, and it stays off until the next open.
            closeBtn.interactable = false;
            close();
            MainGame.instance.gameData.playClick();
        }

        #endregion
        #endregion
    }
}
