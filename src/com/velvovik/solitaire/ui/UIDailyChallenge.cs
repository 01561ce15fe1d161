using com.velvovik.solitaire.data;
using com.velvovik.solitaire.data.state;
using com.velvovik.solitaire.utils;
using UnityEngine;
using UnityEngine.UI;

namespace com.velvovik.solitaire.ui {
	/// <summary>
	/// Today's daily challenge: its draw type and the stars won on it today, and a button to play
	/// it.
	/// </summary>
	public class UIDailyChallenge : MonoBehaviour {
		public Button closeBtn;
		public GameObject panel;
		public Text drawType;
		public Image star1;
		public Image star2;
		public Image star3;
		public Sprite starOff;
		public Sprite starOn;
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
			// Loads the video ad in advance, as a second play of the day goes through it.
			if (UserState.showAds) {
				SolitaireAdManager.instance.requestVideoAd ("challenge");
			}
			base.gameObject.SetActive (true);
			this.closeBtn.interactable = true;
			// newGame deals any type other than "1card" or "1Card" as draw 3.
			string type = DailyChallengeState.type;
			if (type == "1card" || type == "1Card") {
				this.drawType.text = GameDictionary.instance.getKey ("TEXT_DAILY_DRAW_1");
			} else {
				this.drawType.text = GameDictionary.instance.getKey ("TEXT_DAILY_DRAW_3");
			}
			int stars = DailyChallengeState.starsToday;
			this.star1.sprite = (stars >= 1) ? this.starOn : this.starOff;
			this.star2.sprite = (stars >= 2) ? this.starOn : this.starOff;
			this.star3.sprite = (stars >= 3) ? this.starOn : this.starOff;
		}
		public void close () {
			base.gameObject.SetActive (false);
		}
		public void OnClose () {
			this.closeBtn.interactable = false;
			MainGame.instance.gameBoard.showDailyChallenge (false);
			MainGame.instance.gameBoard.showNewGame (true);
			MainGame.instance.gameData.playClick ();
		}
		/// <summary>
		/// The first play of the day, or any play with ads off, deals the deck at once, as
		/// UIQuitGame's retry does. Later plays go through a video ad, after which
		/// SolitaireAdManager deals it (or reopens this panel if the ad is declined).
		/// </summary>
		public void OnPlay () {
			UITutorialManager.instance.hide ();
			MainGame.instance.gameBoard.showDailyChallenge (false);
			MainGame.instance.gameData.playClick ();
			if (DailyChallengeState.playedToday == 0 || !UserState.showAds) {
				MainGame.instance.newGame (DailyChallengeState.deck, false, DailyChallengeState.type);
				return;
			}
			// The ad manager deals a theme challenge instead while this flag is left over.
			GameData.instance.isThemeChallengeGame = false;
			SolitaireAdManager.instance.showVideoAd ("Replay DC", true, 0);
		}
	}
}
