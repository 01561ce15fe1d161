/*
 * One challenge slot with a select button, a title and three star images whose sprites
 * UIThemeChallenge sets.
 */
namespace com.velvovik.solitaire.ui
{
    using UnityEngine;
    using UnityEngine.UI;

    public class UIThemeChallengeItem : MonoBehaviour
    {
        public Button selectBtn;
        public Text title;
        public Image star1;
        public Image star2;
        public Image star3;
        public Sprite starOff;
        public Sprite starOn;

        private void Start()
        {
        }

        private void Update()
        {
        }

        /// <summary>
        /// Passes the slot id to the theme challenge panel, which starts that challenge only if its
        /// entry is owned.
        /// </summary>
        public void OnClicked(int id)
        {
            MainGame.instance.gameBoard.themeChallengePanel.startThemeChallenge(id);
        }
    }
}
