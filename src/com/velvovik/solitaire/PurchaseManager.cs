using System;
using System.Collections.Generic;
using UnityEngine;
using Soomla.Store;
using GameAnalyticsSDK;
using gs.data;
using QuameVio.PandaPop.GS2;
using com.velvovik.soliatire;
using com.velvovik.solitaire.data;
using com.velvovik.solitaire.data.state;

namespace com.velvovik.solitaire {
	/// <summary>
	/// In-app purchases: the coin packs and the remove-ads item of the config's "store" list,
	/// bought through Soomla's store. A bought item adds its coins and, if it removes ads, turns
	/// the ads off.
	/// </summary>
	public class PurchaseManager : MonoBehaviour {

		public enum Response {
			Success,
			Error
		}

		public delegate void OnPurchaseManagerResponse (Response response, string sku);

		public event OnPurchaseManagerResponse __onPurchaseManagerResponse;

		private List<StoreItemData> storeItems;

		/// <summary>
		/// Registers here so the panels find it in their Start.
		/// </summary>
		void Awake () {
			GameGlobal.purchaseManager = this;
		}

		void OnDestroy () {
			if (GameGlobal.purchaseManager == this) {
				GameGlobal.purchaseManager = null;
			}
		}

		/// <summary>
		/// Called once the config has arrived (MainGame.GSInitComplete).
		/// </summary>
		public void Init () {
			storeItems = null;
			SoomlaStore.Initialize ();
		}

		/// <summary>
		/// The items in the config's order; empty until the config has arrived.
		/// </summary>
		public List<StoreItemData> GetStoreItems () {
			if (storeItems == null) {
				List<object> store = GSDataUtils.GetArray (SolitaireClient.instance.config as Dictionary<string, object>, "store", null);
				if (store == null) {
					return new List<StoreItemData> ();
				}
				storeItems = new List<StoreItemData> ();
				for (int i = 0; i < store.Count; i++) {
					IDictionary<string, object> item = store [i] as IDictionary<string, object>;
					StoreItemData data = new StoreItemData ();
					data.sku = Data.Opt<string> (item, "sku", string.Empty);
					data.title = Data.Opt<string> (item, "title", string.Empty);
					data.spriteName = Data.Opt<string> (item, "spriteName", string.Empty);
					data.cost = Data.Opt<string> (item, "cost", string.Empty);
					data.reward = Data.Opt<int> (item, "reward", 0);
					data.extra = Data.Opt<string> (item, "extra", "0%");
					data.removeAdds = Data.Opt<bool> (item, "removeAdds", false);
					data.featuredItem = Data.Opt<bool> (item, "featuredItem", false);
					data.displayPriority = Data.Opt<int> (item, "displayPriority", 0);
					data.storeItem = Data.Opt<bool> (item, "storeItem", true);
					storeItems.Add (data);
				}
			}
			return storeItems;
		}

		public void PurchaseItemWihSku (string sku) {
			StoreItemData item = GetStoreItems ().Find ((StoreItemData oFind) => oFind.sku == sku);
			if (item == null) {
				Debug.Log ("PurchaseManager: no store item " + sku);
				respond (Response.Error, sku);
				return;
			}
			SoomlaStore.BuyMarketItem (sku, delegate (string productId, bool paid) {
				if (paid) {
					give (item);
					respond (Response.Success, productId);
				} else {
					respond (Response.Error, productId);
				}
			});
		}

		/// <summary>
		/// The store keeps what was bought, so restoring is always offered.
		/// </summary>
		public bool RestorePurchasesAvailable () {
			return true;
		}

		/// <summary>
		/// Only ad removal is given again: coins were used up when they were bought.
		/// </summary>
		public void RestorePurchases (Action<bool> callback) {
			SoomlaStore.RestoreTransactions (delegate (bool success, List<string> productIds) {
				if (success) {
					foreach (string sku in productIds) {
						StoreItemData item = GetStoreItems ().Find ((StoreItemData oFind) => oFind.sku == sku);
						if (item != null && item.removeAdds) {
							removeAds ();
						}
					}
				}
				if (callback != null) {
					callback (success);
				}
			});
		}

		private void give (StoreItemData item) {
			if (item.reward > 0) {
				UserState.coins += item.reward;
				GameAnalytics.NewResourceEvent (GAResourceFlowType.Source, "coins", item.reward, "purchase", item.sku);
			}
			if (item.removeAdds) {
				removeAds ();
			}
		}

		private void removeAds () {
			if (UserState.showAds) {
				UserState.showAds = false;
				SolitaireAdManager.instance.DisableStaticBanners ();
			}
		}

		private void respond (Response response, string sku) {
			if (__onPurchaseManagerResponse != null) {
				__onPurchaseManagerResponse (response, sku);
			}
		}
	}
}
