/*
 * Drives a profile popup that shows the player's coins, stars and best score, and lets the player
 * go on to themes, stats, the coin store or a mystery box. Start lays out the panel once for the
 * device. open shows the panel and calls BindUI to fill the texts, and close hides it and stops
 * the box tween. BindUI picks a pulsing open box or a still closed box from the configured box
 * cost, the coin total and theme unlocks; boxLoopUp and boxLoopDown call each other, so the pulse
 * repeats until it is cancelled. coinCountUp adds coins to UserState, counts the label up, pulses
 * the coin icon and binds the UI again at the end.
 */
using System;
using com.velvovik.soliatire;
using com.velvovik.solitaire.data;
using com.velvovik.solitaire.data.state;
using com.velvovik.solitaire.utils;
using UnityEngine;
using UnityEngine.UI;

namespace com.velvovik.solitaire.ui {
	public class UIProfilePanel : MonoBehaviour {
		public Button closeBtn;
		public GameObject panel;
		public GameObject ad;
		public GameObject coinImage;
		public GameObject containerGrid;
		public GameObject coinStoreButton;
		public Text coins;
		public Text stars;
		public Text topScore;
		public Button changeThemesBtn;
		public Button showAdBtn;
		public Image adImage;
		public Button achievementsBtn;
		public Button storeBtn;
		public Text shopCost;
		public GameObject achievementBadge;
		public Text achievementCount;
		public Sprite boxOpen;
		public Sprite boxClosed;
		public Sprite clapperOpen;
		public Sprite clapperClosed;
		public Image storeImage;
		/// <summary>
		/// Id of the running count-up tween, or -1 when there is none, so coinCountUp can cancel an
		/// earlier count-up before it starts another.
		/// </summary>
		private int tweenCoinCountUpID;
		/// <summary>
		/// Rest scale of the coin icon, which coinCountUp pulses from and returns to.
		/// </summary>
		private Vector3 baseCoinScale;
		private void Start () {
			this.tweenCoinCountUpID = -1;
			// On devices that are not phones, the panel is scaled by MainGame.UIScale, the ad
			// strip is stretched horizontally only, and the grid shrinks to 0.7.
			if (!Utils.isPhone) {
				RectTransform panelRect = this.panel.GetComponent<RectTransform> ();
				this.panel.transform.localScale = MainGame.UIScale;
				this.ad.transform.localScale = new Vector3 (MainGame.UIScale.x, 1f, 1f);
				this.ad.GetComponent<RectTransform> ().sizeDelta = new Vector3 (640f, 90f);
				float contentHeight = 413f;
				// Worked example: (320 - 413/2 - 90) / 0.7 = 23.5 / 0.7, about 33.57, divided by
				// the same 0.7 factor that is applied to containerGrid below.
				float topOffset = (320f - contentHeight / 2f - 90f) / 0.7f;
				float bottomOffset = 120f;
				panelRect.offsetMax = new Vector2 (panelRect.offsetMax.x, topOffset);
				panelRect.offsetMin = new Vector2 (panelRect.offsetMin.x, -bottomOffset);
				this.containerGrid.transform.localScale = new Vector3 (0.7f, 0.7f, 0.7f);
				this.coinStoreButton.GetComponent<RectTransform> ().localPosition = new Vector3 (0f, -310f, 0f);
			} else {
				// The 1.0 factors force floating-point division of the integer screen sizes. A
				// 1080x2340 screen gives about 2.17, which is above 2.1, so the panel moves to y =
				// -100; other phones keep their layout.
				double screenRatio = 1.0 * Screen.height / (1.0 * Screen.width);
				Debug.Log ("screenRatio: " + screenRatio);
				if (screenRatio > 2.1) {
					Debug.Log ("adjust position");
					Vector3 localPosition = this.panel.transform.localPosition;
					localPosition.y = -100f;
					this.panel.transform.localPosition = localPosition;
				}
			}
			// Read after the layout steps; coinCountUp restores the icon to this scale after it
			// cancels any pulse.
			this.baseCoinScale = this.coinImage.transform.localScale;
		}
		private void Update () {
			// Escape works as the close button, but only while that button is active in the
			// hierarchy.
			if (this.closeBtn.gameObject.activeInHierarchy && Input.GetKeyUp (KeyCode.Escape)) {
				this.OnClose ();
			}
			// The badge is refreshed every frame from the achievement manager, and a count of zero
			// or less hides it.
			if (AchievementManager.instance.count > 0) {
				this.achievementBadge.SetActive (true);
				this.achievementCount.text = AchievementManager.instance.count.ToString ();
				return;
			}
			this.achievementBadge.SetActive (false);
		}
		/// <summary>
		/// Turns the close button back on after OnClose turned it off, requests a video ad tagged
		/// "profile", then fills the texts.
		/// </summary>
		public void open () {
			base.gameObject.SetActive (true);
			this.closeBtn.interactable = true;
			SolitaireAdManager.instance.requestVideoAd ("profile");
			this.BindUI ();
		}
		/// <summary>
		/// Grows the store image from 1 to 1.1 over 0.75s, then hands off to boxLoopDown; the pair
		/// keeps alternating until LeanTween.cancel on the store image's object stops them.
		/// </summary>
		public void boxLoopUp () {
			LeanTween.value (this.storeImage.gameObject, delegate (float value, object e) {
				this.storeImage.gameObject.transform.localScale = new Vector3 (value, value, value);
			}, 1f, 1.1f, 0.75f).setOnComplete (delegate () {
				this.boxLoopDown ();
			});
		}
		/// <summary>
		/// Shrinks the image from 1.1 back to 1 over 0.5s, then starts boxLoopUp again.
		/// </summary>
		public void boxLoopDown () {
			LeanTween.value (this.storeImage.gameObject, delegate (float value, object e) {
				this.storeImage.gameObject.transform.localScale = new Vector3 (value, value, value);
			}, 1.1f, 1f, 0.5f).setOnComplete (delegate () {
				this.boxLoopUp ();
			});
		}
		public void BindUI () {
			// The "n0" format groups digits and drops decimals, so 12345 becomes "12,345" in an
			// English culture.
			this.coins.text = GameDictionary.instance.getKey ("TEXT_PROFILE_COINS") + " " + UserState.coins.ToString ("n0");
			this.stars.text = GameDictionary.instance.getKey ("TEXT_PROFILE_STARS") + " " + UserState.stars.ToString ("n0");
			// On a tie the game3Card score is shown, which is the same value.
			if (SolitaireStats.game1Card.bestScore > SolitaireStats.game3Card.bestScore) {
				this.topScore.text = SolitaireStats.game1Card.bestScore.ToString ();
			} else {
				this.topScore.text = SolitaireStats.game3Card.bestScore.ToString ();
			}
			// The box shows closed when boxCost (0 if it is not configured) is more than the
			// coins, or when checkUnlocks is false; for example, a cost of 500 with 499 coins.
			// Both branches cancel the old tween first, so repeated BindUI calls never stack pulse
			// loops.
			if (gs.data.Data.Opt<int> (SolitaireClient.instance.config, "boxCost", 0) > UserState.coins || !ThemeLoader.instance.checkUnlocks ()) {
				LeanTween.cancel (this.storeImage.gameObject);
				this.storeImage.sprite = this.boxClosed;
			} else {
				LeanTween.cancel (this.storeImage.gameObject);
				this.storeImage.sprite = this.boxOpen;
				// Scale is reset before the loop starts with boxLoopDown, whose first update sets
				// the scale to 1.1.
				this.storeImage.transform.localScale = Vector3.one;
				this.boxLoopDown ();
			}
			this.shopCost.text = gs.data.Data.Opt<int> (SolitaireClient.instance.config, "boxCost", 0).ToString ();
			this.checkTutorial ();
		}
		private void checkTutorial () {
			if (MainGame.instance.gameBoard.coinPanel.gameObject.activeSelf) {
				return;
			}
		}
		/// <summary>
		/// Cancelling the tween and resetting the scale leaves the box at rest size for the next
		/// open.
		/// </summary>
		public void close () {
			base.gameObject.SetActive (false);
			LeanTween.cancel (this.storeImage.gameObject);
			this.storeImage.transform.localScale = Vector3.one;
		}
		/// <summary>
		/// Turns off the close button to block further clicks. When no game is in progress, the
		/// new-game screen is shown after the panel is hidden.
		/// </summary>
		public void OnClose () {
			UITutorialManager.instance.hide ();
			MainGame.instance.gameBoard.showProfilePanel (false);
			MainGame.instance.gameData.playClick ();
			this.closeBtn.interactable = false;
			if (!GameData.instance.isPlaying) {
				MainGame.instance.gameBoard.showNewGame (true);
			}
		}
		/// <summary>
		/// Hides the tutorial and this panel before opening the theme panel, then plays a click and
		/// logs "change-theme".
		/// </summary>
		public void OnTheme () {
			UITutorialManager.instance.hide ();
			this.close ();
			MainGame.instance.gameBoard.showAllThemePanel (true);
			MainGame.instance.gameData.playClick ();
			SolitaireClient.instance.TrackEvent ("change-theme", null);
		}
		/// <summary>
		/// Same steps as OnTheme, but opens the stats panel and logs "view-achievements".
		/// </summary>
		public void OnAchievements () {
			UITutorialManager.instance.hide ();
			this.close ();
			MainGame.instance.gameBoard.showStatsPanel (true);
			MainGame.instance.gameData.playClick ();
			SolitaireClient.instance.TrackEvent ("view-achievements", null);
		}
		/// <summary>
		/// Asks for the zone 0 presentation; if that call returns false, a no-adverts tooltip with
		/// an empty title is shown.
		/// </summary>
		public void OnAd () {
			Debug.Log ("On Ad");
			if (AppOnboard.Instance.ShowPresentationForZoneIndex (0)) {
				Debug.Log ("On Ad playing");
			} else {
				Debug.Log ("On Ad not available");
				MainGame.instance.gameBoard.showToopTip (string.Empty, GameDictionary.instance.getKey ("TOOLTIP_NO_ADVERTS"));
			}
		}
		public void OnCoinStore () {
			UITutorialManager.instance.hide ();
			this.close ();
			MainGame.instance.gameBoard.ShowCoinStore (true);
			MainGame.instance.gameData.playClick ();
		}
		/// <summary>
		/// Themes are checked before cost, so "no more themes" wins even for a rich player. The
		/// cost check uses &lt;=, so exactly 500 coins opens a 500-coin box; too few coins shows a
		/// tooltip and keeps the panel open.
		/// </summary>
		public void OnStore () {
			UITutorialManager.instance.hide ();
			if (!ThemeLoader.instance.checkUnlocks ()) {
				MainGame.instance.gameBoard.showToopTip (GameDictionary.instance.getKey ("TOOLTIP_NOMORE_TITLE"), GameDictionary.instance.getKey ("TOOLTIP_NOMORETHEMES"));
			} else if (gs.data.Data.Opt<int> (SolitaireClient.instance.config, "boxCost", 0) <= UserState.coins) {
				this.close ();
				MainGame.instance.gameBoard.showGotcha ();
				MainGame.instance.gameData.playClick ();
				SolitaireClient.instance.TrackEvent ("mystery-box", null);
			} else {
				MainGame.instance.gameBoard.showToopTip (GameDictionary.instance.getKey ("TOOLTIP_MYSTERYBOX_TITLE"), GameDictionary.instance.getKey ("TOOLTIP_MYSTERYBOX_FULL"));
			}
		}
		/// <summary>
		/// Flies a coin prefab from goCoinStart's world position to the coin icon, shrinking it to
		/// 0.4 over 0.5s with easeOutQuad. On arrival the coin is destroyed and callback runs. If
		/// the prefab fails to load, the method returns without calling callback.
		/// </summary>
		public void playCoinAnim (GameObject goCoinStart, Action callback) {
			float duration = 0.5f;
			Vector3 startPosition = goCoinStart.transform.position;
			Vector3 targetPosition = this.coinImage.transform.position;
			Vector3 targetScale = new Vector3 (0.4f, 0.4f, 0.4f);
			GameObject coinPrefab = Resources.Load ("prefabs/CoinCanvasAnim") as GameObject;
			if (coinPrefab == null) {
				return;
			}
			GameObject coin = UnityEngine.Object.Instantiate<GameObject> (coinPrefab);
			// Parented under the panel, then placed in world space at the start point and reset to
			// scale 1.
			coin.transform.SetParent (this.panel.transform);
			coin.transform.position = startPosition;
			coin.transform.localScale = new Vector3 (1f, 1f, 1f);
			if (SolitairePrefs.playSounds) {
				MainGame.instance.soundManager.coinGain.Play ();
			}
			LeanTween.scale (coin, targetScale, duration).setEase (LeanTweenType.easeOutQuad);
			// The coin is passed as the completion parameter and destroyed in the handler before
			// the optional callback.
			LeanTween.move (coin, targetPosition, duration).setEase (LeanTweenType.easeOutQuad).setOnCompleteParam (coin).setOnComplete (delegate (object go) {
				UnityEngine.Object.DestroyImmediate ((GameObject)go);
				if (callback != null) {
					callback ();
				}
			}, coin);
		}
		/// <summary>
		/// Cancels every tween on the coin icon and runs their completion handlers, then resets the
		/// icon scale and stops any earlier count-up by its id.
		/// </summary>
		public void coinCountUp (int coinsEarned) {
			LeanTween.cancel (this.coinImage, true);
			this.coinImage.transform.localScale = this.baseCoinScale;
			if (this.tweenCoinCountUpID != -1) {
				LeanTween.cancel (this.tweenCoinCountUpID);
				this.tweenCoinCountUpID = -1;
			}
			float fDuration = 0.2f;
			// Example: 100 coins plus 25 earned. UserState.coins becomes 125 at once, and the
			// label then counts from 100 to 125 over 0.2s with the coins prefix.
			int oldCoins = UserState.coins;
			UserState.coins += coinsEarned;
			AchievementManager.instance.coinsEarnt (coinsEarned);
			this.coins.text = UserState.coins.ToString ();
			this.tweenCoinCountUpID = LeanTween.value (oldCoins, oldCoins + coinsEarned, fDuration).setOnUpdate (delegate (float val) {
				this.coins.text = GameDictionary.instance.getKey ("TEXT_PROFILE_COINS") + " " + ((int)val).ToString ();
			}).id;
			// The icon grows to 1.5 times its base scale over 0.2s, then shrinks back over 0.2s.
			// BindUI at the peak refreshes the texts and the box state with the new total.
			Vector3 pulseScale = new Vector3 (this.baseCoinScale.x * 1.5f, this.baseCoinScale.y * 1.5f, this.baseCoinScale.z * 1.5f);
			LeanTween.scale (this.coinImage, pulseScale, fDuration).setEase (LeanTweenType.linear).setOnComplete (delegate () {
				LeanTween.scale (this.coinImage, this.baseCoinScale, fDuration).setEase (LeanTweenType.linear);
				this.BindUI ();
			});
		}
	}
}
