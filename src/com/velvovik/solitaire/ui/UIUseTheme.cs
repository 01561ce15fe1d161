/*
 * A confirmation popup for using a theme. open stores a callback and shows the popup. OnYes runs
 * the callback, starts a new game when none is being played, and then closes. OnClose just closes
 * with a click sound. Escape also closes the popup, and on non-phone devices the panel is scaled
 * to the popup UI scale.
 */
using UnityEngine;
using UnityEngine.UI;
using com.velvovik.solitaire;
using com.velvovik.solitaire.data;
using GameAnalyticsSDK;

namespace com.velvovik.solitaire.ui
{
    public class UIUseTheme : MonoBehaviour
    {
        public Button closeBtn;
        public GameObject panel;
        public delegate void OnOKCallback();
        /// <summary>
        /// Replaced on each open. It may be null, in which case OnYes skips it.
        /// </summary>
        private OnOKCallback okCallback;

        // Use this for initialization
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
            // activeInHierarchy is false while the popup is hidden, so Escape only acts while it
            // is shown.
            if (closeBtn.gameObject.activeInHierarchy && Input.GetKeyUp(KeyCode.Escape))
            {
                OnClose();
            }
        }

        #region custom methods
        public void open(OnOKCallback ok)
        {
            okCallback = ok;
            gameObject.SetActive(true);
            closeBtn.interactable = true;
        }

        public void close()
        {
            gameObject.SetActive(false);
        }

        #region button eents
        public void OnClose()
        {
            closeBtn.interactable = false;
            close();
            MainGame.instance.gameData.playClick();
        }

        public void OnYes()
        {
            if (okCallback != null)
            {
                okCallback();
            }

			// The callback runs before this check, so any change it makes to isPlaying decides
			// whether a new game starts.
			if (!GameData.instance.isPlaying)
			{
				MainGame.instance.gameBoard.showNewGame (true);
			}
			
            close();
        }
        #endregion
        #endregion
    }
}
