/*
 * New-game menu. open shows it once, requests an interstitial ad, decides whether it can be
 * dismissed and shows today's challenge stars and the replay button. It then checks the board
 * trigger and the challenge tutorial step. Each action hides the tutorial, closes the menu, starts
 * the chosen mode through MainGame or the board, plays a click and tracks an event.
 */
using UnityEngine;
using gs.data;
using gs.signals;
using gs.api;
using UnityEngine.UI;
using com.velvovik.solitaire.data.state;
using com.velvovik.soliatire;
using com.velvovik.solitaire.data;

namespace com.velvovik.solitaire.ui {
	public class UINewGame : MonoBehaviour {

		public Button closeBtn;
		public GameObject panel;
		public GameObject crmPosition;

		public Button replayBtn;
		public Image star1;
		public Image star2;
		public Image star3;
		public Sprite starOff;
		public Sprite starOn;

		void Start () {
			if(!Utils.isPhone) {
				panel.transform.localScale = MainGame.UIScalePopup;
			}
		}
		
		void Update () {
			if (closeBtn.gameObject.activeInHierarchy && Input.GetKeyUp(KeyCode.Escape)) {
				// Back button pressed
				onClose();
			}
		}
		public void open() {
			// Returning early keeps a second call from requesting another ad or re-running the
			// trigger and tutorial.
			if(this.gameObject.activeInHierarchy) {
				// already activated
				return;
			}

			// Request interstitial ad
			SolitaireAdManager.instance.requestInterstitial();

			Debug.Log("Open New Game");
			this.gameObject.SetActive(true);

			// Check if eligible to close window
			if(GameData.instance.isChallengeGame || (!GameData.instance.isChallengeGame && !GameData.instance.isGameActive && !GameData.instance.isPlaying)) { 
				closeBtn.gameObject.SetActive(false);
			} else {
				closeBtn.gameObject.SetActive(true);
			}

			
			if(!Utils.isPhone) {
				panel.transform.localScale = MainGame.UIScalePopup;
			}
			closeBtn.interactable = true;

			// set stars
			switch(DailyChallengeState.starsToday) {
			case 0:
				star1.sprite = starOff;
				star2.sprite = starOff;
				star3.sprite = starOff;
				break;
			case 1:
				star1.sprite = starOn;
				star2.sprite = starOff;
				star3.sprite = starOff;
				break;
			case 2:
				star1.sprite = starOn;
				star2.sprite = starOn;
				star3.sprite = starOff;
				break;
			case 3:
				star1.sprite = starOn;
				star2.sprite = starOn;
				star3.sprite = starOn;
				break;
			}

			// Hide the replay button if player just won the game
			if(GameData.instance.wonLastGame) {
				replayBtn.gameObject.SetActive(false);
			} else {
				replayBtn.gameObject.SetActive(true);
			}

			// The width passed scales with the panel, for example 450 * 0.8 = 360 at scale 0.8.
			MainGame.instance.gameBoard.checkTrigger("new_game", crmPosition, 450*panel.transform.localScale.x);

			// Check if showing 
			if(UserState.gamesPlayed > TutorialConfig.dailyChallengeGames) {
				UITutorialManager.instance.showStep("NEW_GAME_CHALLENGE");
			}
		}

		public void close() {
			UITutorialManager.instance.hide();
			Debug.Log("Close New Game");
			this.gameObject.SetActive(false);
			// Also tells the board that the popup is gone.
			MainGame.instance.gameBoard.hidePopup();
		}

		public void onClose() {
			UITutorialManager.instance.hide();

			// Closing goes through the board rather than calling close directly.
			MainGame.instance.gameBoard.showNewGame(false);
			// Stays disabled against repeated taps until the next open re-enables it.
			closeBtn.interactable = false;
			MainGame.instance.gameData.playClick();
		}

		public void OnNewGame() {
			UITutorialManager.instance.hide();
			close();
			MainGame.instance.newGame();
			MainGame.instance.gameData.playClick();

			SolitaireClient.instance.TrackEvent("new-game",null);
		}

		public void OnReplayDeck() {
			UITutorialManager.instance.hide();
			close();
			MainGame.instance.replayGame();
			MainGame.instance.gameData.playClick();
			SolitaireClient.instance.TrackEvent("replay-deck",null);
		}

		public void OnDailyChallenge() {
			UITutorialManager.instance.hide();
			close();
			MainGame.instance.gameBoard.showDailyChallenge(true);
			MainGame.instance.gameData.playClick();

			SolitaireClient.instance.TrackEvent("daily-challenge",null);
		}

		public void OnThemeChallenges() {
			UITutorialManager.instance.hide();
			close();
			MainGame.instance.gameBoard.showThemeChallenges(true);
			MainGame.instance.gameData.playClick();

			SolitaireClient.instance.TrackEvent("theme-challenges",null);
		}
	}
}
