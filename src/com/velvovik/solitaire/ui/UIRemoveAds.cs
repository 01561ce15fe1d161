/*
 * Remove-ads purchase popup that hooks up its own buttons and a purchase-manager response event in
 * Start and removes them in OnDestroy. Open records the day it was shown, darkens the overlay so
 * it catches input, and takes the price from the first store item whose storeItem flag is false.
 * Buy Now shows a shield and starts the purchase by SKU. The response hides the shield, then
 * closes the popup on Success or shows an error dialog on Error.
 */
using com.velvovik.solitaire.data;
using com.velvovik.solitaire.data.state;
using System;
using System.Collections;
using System.Collections.Generic;
using QuameVio.PandaPop.GS2;
using UnityEngine;
using UnityEngine.UI;

namespace com.velvovik.solitaire.ui {
	public class UIRemoveAds : MonoBehaviour {
		[Tooltip ("Buttons")]
		public Button buttonBuyNow;
		public Button buttonClose;
		[Tooltip ("Panels")]
		public GameObject panel;
		public GameObject adShiled;
		public UIErrorDialog errorDialog;
		public Image panelOverlay;
		[Tooltip ("TextFields")]
		public Text textPrice;
		public static UIRemoveAds _instance;
		private StoreItemData data;
		/// <summary>
		/// The first instance to wake stays in _instance; later ones do not replace it.
		/// </summary>
		private void Awake () {
			if (_instance == null) {
				_instance = this;
			}
		}
		private void Start () {
			if (!Utils.isPhone) {
				this.panel.transform.localScale = new Vector3 (0.6f, 0.6f, 1f);
			}
			this.Events_Set ();
			// The overlay starts with raycasts off, so the hidden popup lets touches through.
			this.panelOverlay.raycastTarget = false;
		}
		/// <summary>
		/// Waits one second, then opens only if MainGame.showRemoveAds returns true.
		/// </summary>
		private IEnumerator ShowPanel () {
			yield return new WaitForSeconds (1f);
			if (MainGame.instance.showRemoveAds ()) {
				this.Open ();
			}
			yield break;
		}
		private void OnDestroy () {
			this.Events_Clear ();
		}
		public void Open () {
			UserState.lastRemoveAds = DataUtils.ToEpochDays (DateTime.Now);
			this.panelOverlay.color = new Color (0f, 0f, 0f, 0.8f);
			this.panelOverlay.raycastTarget = true;
			this.panel.SetActive (true);
			this.buttonBuyNow.interactable = true;
			this.buttonClose.interactable = true;
			// Find returns null when no item matches; the price label then keeps its earlier text.
			this.data = GameGlobal.purchaseManager.GetStoreItems ().Find ((StoreItemData oFind) => !oFind.storeItem);
			if (this.data != null) {
				this.textPrice.text = this.data.cost;
			}
		}
		public void Close () {
			MainGame.instance.gameData.playClick ();
			this.panelOverlay.color = new Color (0f, 0f, 0f, 0f);
			this.panelOverlay.raycastTarget = false;
			this.panel.SetActive (false);
			this.buttonBuyNow.interactable = false;
			this.buttonClose.interactable = false;
		}
		private void Event_Close_Pressed () {
			this.Close ();
		}
		/// <summary>
		/// The shield stays up until Event_Transaction_Response hides it.
		/// </summary>
		private void Event_BuyNow_Pressed () {
			this.adShiled.SetActive (true);
			GameGlobal.purchaseManager.PurchaseItemWihSku (this.data.sku);
		}
		/// <summary>
		/// Responses other than Success and Error only hide the shield and leave the popup open.
		/// </summary>
		private void Event_Transaction_Response (PurchaseManager.Response oResponse, string pSku) {
			this.adShiled.SetActive (false);
			if (oResponse == PurchaseManager.Response.Success) {
				this.Close ();
				Debug.Log ("SUcesss");
				return;
			}
			if (oResponse == PurchaseManager.Response.Error) {
				Debug.Log ("failed");
				this.errorDialog.Set ("TEXT_STORE_ERROR_TITLE", "TEXT_STORE_ERROR_BODY");
			}
		}
		private void Events_Set () {
			this.buttonBuyNow.onClick.AddListener (new UnityEngine.Events.UnityAction (this.Event_BuyNow_Pressed));
			this.buttonClose.onClick.AddListener (new UnityEngine.Events.UnityAction (this.Event_Close_Pressed));
			GameGlobal.purchaseManager.__onPurchaseManagerResponse += new PurchaseManager.OnPurchaseManagerResponse (this.Event_Transaction_Response);
		}
		/// <summary>
		/// Removing with new delegate instances works because delegates compare equal by target and
		/// method.
		/// </summary>
		private void Events_Clear () {
			this.buttonBuyNow.onClick.RemoveListener (new UnityEngine.Events.UnityAction (this.Event_BuyNow_Pressed));
			this.buttonClose.onClick.RemoveListener (new UnityEngine.Events.UnityAction (this.Event_Close_Pressed));
			GameGlobal.purchaseManager.__onPurchaseManagerResponse -= new PurchaseManager.OnPurchaseManagerResponse (this.Event_Transaction_Response);
		}
	}
}
