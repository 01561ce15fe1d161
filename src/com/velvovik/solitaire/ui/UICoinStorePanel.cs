using System.Collections.Generic;
using com.velvovik.solitaire.data;
using com.velvovik.solitaire.data.state;
using UnityEngine;
using UnityEngine.UI;

namespace com.velvovik.solitaire.ui {
	/// <summary>
	/// Coin store: one UIStoreItem row per coin pack, built from the row prefab on each open. A
	/// row's button buys its pack through the PurchaseManager.
	/// </summary>
	public class UICoinStorePanel : MonoBehaviour {
		public Button closeBtn;
		public GameObject panel;
		public GameObject container;
		public GameObject storeItemPrefab;
		public Text coins;
		private List<UIStoreItem> items = new List<UIStoreItem> ();
		private void Start () {
			if (!Utils.isPhone) {
				this.panel.transform.localScale = MainGame.UIScale;
			}
		}
		private void Update () {
			if (this.closeBtn.gameObject.activeInHierarchy && Input.GetKeyUp (KeyCode.Escape)) {
				this.OnClose ();
			}
		}
		/// <summary>
		/// Lists the items sold in the store (the remove-ads offer, storeItem false, has its own
		/// panel), lowest displayPriority first.
		/// </summary>
		public void Open () {
			base.gameObject.SetActive (true);
			this.closeBtn.interactable = true;
			this.clearItems ();
			List<StoreItemData> storeItems = GameGlobal.purchaseManager.GetStoreItems ().FindAll ((StoreItemData oFind) => oFind.storeItem);
			storeItems.Sort ((StoreItemData a, StoreItemData b) => a.displayPriority.CompareTo (b.displayPriority));
			foreach (StoreItemData data in storeItems) {
				UIStoreItem item = UnityEngine.Object.Instantiate<GameObject> (this.storeItemPrefab).GetComponent<UIStoreItem> ();
				item.transform.SetParent (this.container.transform);
				item.transform.localPosition = Vector3.zero;
				item.transform.localScale = Vector3.one;
				item.Set (data);
				this.items.Add (item);
			}
			this.coins.text = UserState.coins.ToString ("n0");
			GameGlobal.purchaseManager.__onPurchaseManagerResponse -= this.Event_Transaction_Response;
			GameGlobal.purchaseManager.__onPurchaseManagerResponse += this.Event_Transaction_Response;
		}
		public void Close () {
			GameGlobal.purchaseManager.__onPurchaseManagerResponse -= this.Event_Transaction_Response;
			base.gameObject.SetActive (false);
			this.clearItems ();
		}
		/// <summary>
		/// Back to the profile panel it was opened from, unless another panel (the theme screen)
		/// is still showing.
		/// </summary>
		public void OnClose () {
			this.closeBtn.interactable = false;
			this.Close ();
			MainGame.instance.gameData.playClick ();
			if (!MainGame.instance.gameBoard.UIShowing ()) {
				MainGame.instance.gameBoard.showProfilePanel (true);
			}
		}
		private void clearItems () {
			foreach (UIStoreItem item in this.items) {
				UnityEngine.Object.Destroy (item.gameObject);
			}
			this.items.Clear ();
		}
		private void Event_Transaction_Response (PurchaseManager.Response oResponse, string pSku) {
			this.coins.text = UserState.coins.ToString ("n0");
		}
	}
}
