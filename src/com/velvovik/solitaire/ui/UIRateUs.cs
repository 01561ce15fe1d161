/*
 * Rate-us popup. open records today as an epoch-day count in UserState.lastRateUs, and both exits
 * hide the popup and show the new-game screen; OnRateUs first hands off to
 * MainGame.OnRateButtonClick.
 */
using System;
using com.velvovik.solitaire.data.state;
using QuameVio.PandaPop.GS2;
using UnityEngine;
using UnityEngine.UI;

namespace com.velvovik.solitaire.ui {
	public class UIRateUs : MonoBehaviour {
		public Button closeBtn;
		public GameObject panel;
		private void Start () {
			if (!Utils.isPhone) {
				this.panel.transform.localScale = MainGame.UIScalePopup;
			}
		}
		private void Update () {
			if (this.closeBtn.gameObject.activeInHierarchy && Input.GetKeyUp (KeyCode.Escape)) {
				this.OnClose ();
			}
		}
		public void open () {
			// Recorded when the popup opens, so dismissing it still counts as having shown it.
			UserState.lastRateUs = DataUtils.ToEpochDays (DateTime.Now);
			base.gameObject.SetActive (true);
			this.closeBtn.interactable = true;
		}
		public void close () {
			base.gameObject.SetActive (false);
			MainGame.instance.gameBoard.showNewGame (true);
		}
		public void OnClose () {
			this.closeBtn.interactable = false;
			this.close ();
			MainGame.instance.gameData.playClick ();
		}
		public void OnRateUs () {
			MainGame.instance.OnRateButtonClick ();
			this.close ();
		}
	}
}
