/*
 * Shows one theme as a button in the theme list. init stores the ThemeData and binds it at once.
 * While the theme is still loading, Update keeps the progress bar in step with theme.progression.
 * Once the theme stops loading and reports hasSelectInfo, Update calls bindUI again, and bindUI
 * sets isLoaded once its ready branch runs. That branch enables the button and shows the icon or
 * title, the new badge and the lock state. A click opens the theme in the all-themes panel by its
 * index.
 */
using UnityEngine;
using UnityEngine.UI;
using com.velvovik.solitaire;
using com.velvovik.solitaire.data.theme;
using com.velvovik.solitaire.data;
using com.velvovik.solitaire.data.state;
using com.velvovik.solitaire.utils;

namespace com.velvovik.solitaire.ui
{
    public class UIThemeSelectBrn : MonoBehaviour
    {
        #region public members

        public Button themeBtn;
        public Image themeIcon;
        public Text title;
        public GameObject loading;
        public Slider progressBar;
        public GameObject newImage;
        public Image lockImage;
        #endregion

        #region private members

        private ThemeData theme;
        /// <summary>
        /// Set only by bindUI's ready branch. Until then, Update retries binding on every frame
        /// where the theme qualifies.
        /// </summary>
        private bool isLoaded = false;
        #endregion

        #region standard methods

        void Update()
        {
            if (!isLoaded && theme != null && !theme.isLoading && theme.hasSelectInfo)
            {
                bindUI();
            }
            else if (theme != null)
            {
                // This branch also runs every frame after binding, so the bar keeps tracking
                // theme.progression.
                progressBar.value = theme.progression;
            }
        }

        #endregion

        #region custom methods

        public void init(ThemeData theme)
        {
            this.theme = theme;
            bindUI();
        }

        // Binds the UI
        public void bindUI()
        {
            if (theme == null)
            {
                return;
            }

            // Setup the theme icon and name
            title.text = theme.title;
            // While loading, the button can't be pressed and only the title and progress bar show.
            // The icon stays hidden until the ready branch turns it on.
            if (theme.isLoading || !theme.hasSelectInfoPack)
            {
                loading.SetActive(true);
                themeBtn.interactable = false;
                themeIcon.gameObject.SetActive(false);
                newImage.SetActive(false);
                progressBar.value = theme.progression;
            }
            else
            {
                themeBtn.interactable = true;
                loading.SetActive(false);

                if (theme.mainIcon != null)
                {
                    themeIcon.sprite = theme.mainIcon;
                    themeIcon.gameObject.SetActive(true);
                    // When the theme has an icon, the title text is cleared so the icon stands in
                    // for the name.
                    title.text = string.Empty;
                }
                else
                {
                    title.text = theme.title;
                }

                if (theme.isNew)
                {
                    newImage.SetActive(true);
                }
                else
                {
                    newImage.SetActive(false);
                }

                // A theme with no unlock record gets its locked icon in place of the main icon.
                // Only themes with a record hide lockImage.
                if (ThemeUnlockState.getThemeUnlock(theme.name) == null)
                {
                    themeIcon.sprite = theme.lockedIcon;
                }
                else
                {
                    lockImage.gameObject.SetActive(false);
                }

                isLoaded = true;
            }
        }

        // Play the selected theme
        public void OnClick()
        {
            MainGame.instance.gameBoard.allThemesPanel.openTheme(theme.index);
        }
        #endregion
    }
}
