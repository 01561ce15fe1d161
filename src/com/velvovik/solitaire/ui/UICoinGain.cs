using com.velvovik.solitaire.data.state;
using UnityEngine;
using UnityEngine.UI;

namespace com.velvovik.solitaire.ui {
	/// <summary>
	/// Shows a coin reward (ads, Facebook) and credits it. It closes itself once its coin pulse
	/// has played.
	/// </summary>
	public class UICoinGain : MonoBehaviour {
		public GameObject panel;
		public GameObject coinImage;
		public Text coins;
		private Vector3 baseCoinScale;
		private void Awake () {
			this.baseCoinScale = this.coinImage.transform.localScale;
		}
		private void Start () {
			if (!Utils.isPhone) {
				this.panel.transform.localScale = MainGame.UIScalePopup;
			}
		}
		/// <summary>
		/// The coins are credited at once: by the profile panel's count-up when it is showing,
		/// otherwise directly.
		/// </summary>
		public void open (int coins) {
			this.coins.text = "+" + coins.ToString ("n0");
			base.gameObject.SetActive (true);
			UIProfilePanel profilePanel = MainGame.instance.gameBoard.profilePanel;
			if (profilePanel.isActiveAndEnabled) {
				profilePanel.coinCountUp (coins);
			} else {
				UserState.coins += coins;
				AchievementManager.instance.coinsEarnt (coins);
			}
			MainGame.instance.gameData.playCoinGain ();
			// Another gain while showing restarts the pulse and the wait before closing.
			LeanTween.cancel (this.coinImage);
			this.coinImage.transform.localScale = this.baseCoinScale;
			Vector3 grownScale = new Vector3 (this.baseCoinScale.x * 1.5f, this.baseCoinScale.y * 1.5f, this.baseCoinScale.z * 1.5f);
			// Grows in 0.3 s, holds 1 s, shrinks back in 0.3 s, then closes.
			LeanTween.scale (this.coinImage, grownScale, 0.3f).setEase (LeanTweenType.easeOutQuad).setOnComplete (delegate () {
				LeanTween.scale (this.coinImage, this.baseCoinScale, 0.3f).setEase (LeanTweenType.easeInQuad).setDelay (1f).setOnComplete (delegate () {
					this.close ();
				});
			});
		}
		public void close () {
			base.gameObject.SetActive (false);
		}
	}
}
