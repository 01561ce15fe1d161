/*
 * Quit-or-retry popup shown during a game. open fills the title and two button labels from
 * dictionary keys and requests a "challenge" video ad when ads are on. OnRetry and OnQuitGame each
 * send a tracking event, close the popup and then branch on the game kind: retry replays a
 * challenge directly or behind a video ad, and quit retires a challenge or ends a running Vegas
 * game.
 */
using System.Collections.Generic;
using com.velvovik.soliatire;
using com.velvovik.solitaire.data;
using com.velvovik.solitaire.data.state;
using com.velvovik.solitaire.utils;
using UnityEngine;
using UnityEngine.UI;

namespace com.velvovik.solitaire.ui {
	public class UIQuitGame : MonoBehaviour {
		public Button closeBtn;
		public Text title;
		public Text yes;
		public Text no;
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
		/// <summary>
		/// The arguments are dictionary keys, not display text. Only an exact empty string selects
		/// the default key; null is looked up as given.
		/// </summary>
		public void open (string title, string yes, string no) {
			if (UserState.showAds) {
				SolitaireAdManager.instance.requestVideoAd ("challenge");
			}
			if (title == string.Empty) {
				this.title.text = GameDictionary.instance.getKey ("TEXT_QUIT_CHALLENGE");
			} else {
				this.title.text = GameDictionary.instance.getKey (title);
			}
			if (yes == string.Empty) {
				this.yes.text = GameDictionary.instance.getKey ("TEXT_QUIT");
			} else {
				this.yes.text = GameDictionary.instance.getKey (yes);
			}
			if (no == string.Empty) {
				this.no.text = GameDictionary.instance.getKey ("TEXT_QUIT_RETRY");
			} else {
				this.no.text = GameDictionary.instance.getKey (no);
			}
			Debug.Log ("Quit Game Open");
			this.closeBtn.interactable = true;
			base.gameObject.SetActive (true);
		}
		public void close () {
			Debug.Log ("Quit Game Close");
			base.gameObject.SetActive (false);
			this.closeBtn.interactable = false;
		}
		/// <summary>
		/// Retry acts only in challenge games. A replay is free when no challenge was played today
		/// or ads are off, and a theme challenge is rebuilt from the stored theme deck, type, theme
		/// and id. Otherwise a video ad labelled "Replay TC" or "Replay DC" is shown.
		/// </summary>
		public void OnRetry () {
			Debug.Log ("Quit Game Retry");
			this.trackEvent ("retry");
			this.close ();
			MainGame.instance.gameData.playClick ();
			if (GameData.instance.isChallengeGame) {
				if (DailyChallengeState.playedToday == 0 || !UserState.showAds) {
					GameData data = GameData.instance;
					if (data.isThemeChallengeGame) {
						MainGame.instance.newGame (data.themeChallengeDeck, false, data.themeChallengeType, true, data.themeChallengeTheme, data.themeChallengeID);
						return;
					}
					MainGame.instance.newGame (DailyChallengeState.deck, false, DailyChallengeState.type, false, -1, -1);
					return;
				}
				if (UserState.showAds) {
					if (GameData.instance.isThemeChallengeGame) {
						SolitaireAdManager.instance.showVideoAd ("Replay TC", true, 0);
						return;
					}
					SolitaireAdManager.instance.showVideoAd ("Replay DC", true, 0);
				}
			}
		}
		public void OnClose () {
			this.close ();
			MainGame.instance.gameData.playClick ();
		}
		/// <summary>
		/// A challenge is retired and the new-game screen appears. Outside challenges, only a
		/// running Vegas game gets gameOverVegas(true); other modes just close the popup.
		/// </summary>
		public void OnQuitGame () {
			Debug.Log ("Quit Game");
			this.trackEvent ("quit");
			this.close ();
			MainGame.instance.gameData.playClick ();
			if (GameData.instance.isChallengeGame) {
				MainGame.instance.retire ();
				MainGame.instance.gameBoard.showNewGame (true);
				return;
			}
			if (GameData.instance.isPlaying && GameData.instance.currentGameType == SCORING.VEGAS) {
				MainGame.instance.gameOverVegas (true);
			}
		}
		/// <summary>
		/// Sends APP_ITEM_CLICKED with item_id "QUITGAME_CLICK_" plus the selection, such as
		/// "QUITGAME_CLICK_retry", with room_id and level_cd fixed at 0.
		/// </summary>
		private void trackEvent (string selection) {
			Dictionary<string, object> eventData = new Dictionary<string, object> ();
			eventData ["item_id"] = "QUITGAME_CLICK_" + selection;
			eventData ["room_id"] = 0;
			eventData ["level_cd"] = 0;
			SolitaireClient.instance.TrackEvent ("APP_ITEM_CLICKED", eventData);
		}
	}
}
