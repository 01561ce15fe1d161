/*
 * One theme icon with buy, info and use controls; each handler reads "id" from data, using 0 when
 * it is missing, and forwards it to the theme panel on the game board.
 */
namespace com.velvovik.solitaire.ui
{
    using System.Collections.Generic;
    using gs.data;
    using UnityEngine;
    using UnityEngine.UI;

    public class UIThemeIcon : MonoBehaviour
    {
        public Image icon;
        public Image locked;
        public Image inUse;
        public Image use;
        public Button iconBuys;
        public Toggle iconUses;
        public Text textCost;
        public Text textOn;
        public Text textOff;
        /// <summary>
        /// Theme entry behind this icon; its "id" value is what every handler sends.
        /// </summary>
        public IDictionary<string, object> data;

        public void OnBuyItem()
        {
            MainGame.instance.gameBoard.themePanel.OnBuyItem(Data.Opt<int>(this.data, "id", 0));
        }

        public void OnInfoItem()
        {
            MainGame.instance.gameBoard.themePanel.OnInfoItem(Data.Opt<int>(this.data, "id", 0));
        }

        public void OnUseItem()
        {
            MainGame.instance.gameBoard.themePanel.OnUseItem(Data.Opt<int>(this.data, "id", 0));
        }
    }
}
