/*
 * Shows one coin store product and starts its purchase when its button is clicked. Set stores a
 * StoreItemData and renders the price and reward, then either the extra-value text or the featured
 * art and title, and a localized remove-ads banner. Awake attaches the click listener and
 * OnDestroy detaches it. A click raises __onStoreItemClicked with particleParent, then asks the
 * purchase manager to buy the item's sku.
 */
namespace com.velvovik.solitaire.ui
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Text.RegularExpressions;
    using com.velvovik.solitaire.data;
    using com.velvovik.solitaire.utils;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    public class UIStoreItem : MonoBehaviour
    {
        [Tooltip("Buttons")]
        public Button rewardBtn;
        [Tooltip("Display Objects")]
        public Text tempTitle;
        public Text tempDesc;
        public Text tempPrice;
        public Text tempReward;
        public Image productImage;
        public GameObject removeAdsIcon;
        public GameObject particleParent;
        public GameObject xtraGO;
        /// <summary>
        /// Product shown by this item; Set must run before a click or render reads it.
        /// </summary>
        private StoreItemData data;
        private UICoinStorePanel storePanel;
        private const string PATH = "Sprites/CoinStore/";

        /// <summary>
        /// Raised on each click with particleParent, before the purchase request.
        /// </summary>
        public event OnStoreItemClicked __onStoreItemClicked;

        private void Awake()
        {
            this.Events_Set();
            this.storePanel = base.GetComponentInParent<UICoinStorePanel>();
        }

        private void Event_Button_Clicked()
        {
            if (this.__onStoreItemClicked != null)
            {
                this.__onStoreItemClicked(this.particleParent);
            }
            GameGlobal.purchaseManager.PurchaseItemWihSku(this.data.sku);
        }

        /// <summary>
        /// Returns the resource path of the remove-ads banner for the current language; any
        /// language other than German, French, Italian or Spanish falls back to English.
        /// </summary>
        private string GetNoAds()
        {
            string folder = "Sprites/CoinStore/BannerNoads/";
            string language = SolitairePrefs.language;
            if (language == "german")
            {
                return (folder + "german");
            }
            if (language == "french")
            {
                return (folder + "french");
            }
            if (language == "italian")
            {
                return (folder + "italian");
            }
            if (language == "spanish")
            {
                return (folder + "spanish");
            }
            return (folder + "english");
        }

        private void OnDestroy()
        {
            this.Events_Clear();
        }

        private void Render()
        {
            this.tempPrice.text = this.data.cost;
            this.tempReward.text = this.data.reward.ToString();
            // Regular items show an extra-value line; featured items swap in featured art and a
            // localized title instead.
            if (!this.data.featuredItem)
            {
                // An extra of "0%" hides the extra-value object entirely.
                if (this.data.extra == "0%")
                {
                    this.xtraGO.SetActive(false);
                }
                else
                {
                    string template = GameDictionary.instance.getKey("TEXT_EXTRA_VALUE");
                    string pattern = "%v0";
                    string extra = this.data.extra;
                    // "%v0" contains no regex metacharacters, so every literal "%v0" in the
                    // template is replaced; a template "+%v0" with extra "20%" gives "+20%".
                    Regex regex = new Regex(pattern);
                    this.tempDesc.text = regex.Replace(template, extra);
                }
            }
            else
            {
                // Featured art is loaded from spriteName plus "_Featured"; a spriteName of "Gold"
                // loads "Sprites/CoinStore/Gold_Featured".
                string path = "Sprites/CoinStore/" + this.data.spriteName + "_Featured";
                this.productImage.sprite = Resources.Load<Sprite>(path);
                this.tempTitle.text = GameDictionary.instance.getKey(this.data.title);
            }
            this.RenderAdsArt();
        }

        private void RenderAdsArt()
        {
            bool removeAdds = this.data.removeAdds;
            // The icon shows only for items that remove ads, and the banner sprite is loaded only
            // in that case.
            this.removeAdsIcon.SetActive(removeAdds);
            if (removeAdds)
            {
                this.removeAdsIcon.GetComponent<Image>().sprite = Resources.Load<Sprite>(this.GetNoAds());
            }
            Debug.Log(this.GetNoAds());
        }

        public void Set(StoreItemData pData)
        {
            this.data = pData;
            this.Render();
        }

        private void Events_Clear()
        {
            this.rewardBtn.onClick.RemoveListener(new UnityAction(this.Event_Button_Clicked));
        }

        private void Events_Set()
        {
            this.rewardBtn.onClick.AddListener(new UnityAction(this.Event_Button_Clicked));
        }

        public delegate void OnStoreItemClicked(GameObject particleParent);
    }
}
