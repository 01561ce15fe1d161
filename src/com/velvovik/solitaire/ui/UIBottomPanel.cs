/*
 * Drives the bottom HUD strip of the board. It shows score, move count and time, animates score
 * changes, and passes button presses (undo, hint, new game or resign, auto-complete, settings,
 * profile, skip win animation) on to the shared MainGame and GameData instances. Start hides the
 * best-value badges and the overlay panels and applies a non-phone layout. Update polls the
 * achievement count and the Escape key every frame. Most button handlers also record an analytics
 * click through trackEvent.
 */
using System.Collections.Generic;
using com.velvovik.soliatire;
using com.velvovik.solitaire.data;
using com.velvovik.solitaire.utils;
using UnityEngine;
using UnityEngine.UI;

namespace com.velvovik.solitaire.ui
{
	public class UIBottomPanel : MonoBehaviour
	{
		public Text score;

		public Text scoreGain;

		public Text moves;

		public Text time;

		public GameObject scorePanel;

		public Image scoreBest;

		public Image movesBest;

		public Image timeBest;

		public GameObject autoPanel;

		public GameObject skipAnimPanel;

		public Image skipAnimBtn;

		public GameObject scoresMovesObject;

		public GameObject achievementBadge;

		public Text achievementCount;

		public Text hintText;

		public GameString newText;

		public GameObject adButton;

		private void Start()
		{
			scoreBest.gameObject.SetActive(false);
			movesBest.gameObject.SetActive(false);
			timeBest.gameObject.SetActive(false);
			scoreGain.gameObject.SetActive(false);
			autoPanel.gameObject.SetActive(false);
			skipAnimPanel.gameObject.SetActive(false);
			// On non-phone devices the whole panel and the skip button take MainGame.UIScale, and
			// the skip and ad buttons move to fixed offsets. On phones only the skip button moves,
			// to y 230.
			if (!Utils.isPhone)
			{
				base.gameObject.transform.localScale = MainGame.UIScale;
				skipAnimBtn.transform.localScale = MainGame.UIScale;
				skipAnimBtn.transform.localPosition = new Vector3(0f, 165f, 0f);
				adButton.transform.localPosition = new Vector3(-420f, 103f, 0f);
			}
			else
			{
				skipAnimBtn.transform.localPosition = new Vector3(0f, 230f, 0f);
			}
		}

		private void Update()
		{
			// The badge is shown only while the count is above zero, so a count of 3 shows "3" and
			// a count of 0 hides it.
			if (AchievementManager.instance.count > 0)
			{
				achievementBadge.SetActive(true);
				achievementCount.text = AchievementManager.instance.count.ToString();
			}
			else
			{
				achievementBadge.SetActive(false);
			}
			// Escape opens the quit prompt only when no other board UI is showing. Its confirm
			// callback quits the application and its cancel callback does nothing.
			if (!MainGame.instance.gameBoard.UIShowing() && Input.GetKeyUp(KeyCode.Escape))
			{
				MainGame.instance.gameBoard.showQuitApp(delegate
				{
					Application.Quit();
				}, delegate
				{
				}, " ", GameDictionary.instance.getKey("TEXT_QUIT"), GameDictionary.instance.getKey("TOOLTIP_SETTINGS_NO"), GameDictionary.instance.getKey("TEXT_QUIT"));
			}
		}

		public void updateScore()
		{
			// "n0" adds group separators and drops decimals, so 12345 shows as "12,345" under a
			// culture that uses commas.
			score.text = GameDictionary.instance.getKey("TEXT_SCORE") + " " + MainGame.instance.gameData.score.ToString("n0");
		}

		/// <summary>
		/// Always refreshes the score text first. For a nonzero change it shrinks the score label
		/// from double size back to 1 over 0.4 s. It also shrinks the gain label from triple size
		/// while it rises to local y 100 over 0.5 s, then hides it.
		/// </summary>
		public void animateScore(int points)
		{
			updateScore();
			// A zero change only refreshes the text, with no animation.
			if (points == 0)
			{
				return;
			}
			else
			{
				score.transform.localScale = new Vector3(2f, 2f, 2f);
				LeanTween.scale(score.gameObject, Vector3.one, 0.4f).setEaseInQuad();
				// A gain gets a "+" prefix and the theme text colour. A loss keeps the minus sign
				// from ToString and is shown in red, so -15 shows "-15".
				if (points > 0)
				{
					scoreGain.text = "+" + points.ToString();
					scoreGain.color = ThemeLoader.instance.curTheme.uiTextColor;
				}
				else
				{
					scoreGain.text = points.ToString();
					scoreGain.color = Color.red;
				}
				scoreGain.gameObject.SetActive(true);
				scoreGain.transform.localScale = new Vector3(3f, 3f, 3f);
				// The gain label is reset to the origin each time, so every animation starts from
				// the same spot.
				scoreGain.transform.localPosition = new Vector3(0f, 0f, 0f);
				LeanTween.scale(scoreGain.gameObject, Vector3.one, 0.5f).setEaseInQuad();
				LeanTween.moveLocalY(scoreGain.gameObject, 100f, 0.5f).setEaseInQuad().setOnComplete(delegate
				{
					scoreGain.gameObject.SetActive(false);
				});
			}
		}

		public void hideBest()
		{
			scoreBest.gameObject.SetActive(false);
			movesBest.gameObject.SetActive(false);
			timeBest.gameObject.SetActive(false);
		}

		public void updateMoves()
		{
			moves.text = GameDictionary.instance.getKey("TEXT_MOVES") + " " + MainGame.instance.gameData.moves.ToString();
		}

		public void updateTime()
		{
			// Zero or negative time shows "0:00" directly and skips the conversion.
			if (MainGame.instance.gameData.time <= 0f)
			{
				time.text = "0:00";
			}
			else
			{
				time.text = Utils.convertFloatToTime(MainGame.instance.gameData.time);
			}
		}

		public void undo()
		{
			// Undo is ignored until the game is active and while a modal is visible. After an undo
			// the auto-complete button is hidden.
			if (GameData.instance.isGameActive && !MainGame.instance.gameBoard.isModalVisible)
			{
				MainGame.instance.log("undo");
				MainGame.instance.undoMove();
				MainGame.instance.gameBoard.showAutoComplete(false);
				trackEvent("undo");
			}
		}

		public void OnHint()
		{
			if (!MainGame.instance.gameBoard.isModalVisible)
			{
				// Asking for a hint counts as starting the game, so isGameActive is set before the
				// hint is shown.
				if (!GameData.instance.isGameActive)
				{
					GameData.instance.isGameActive = true;
				}
				MainGame.instance.showHint();
				MainGame.instance.gameData.playClick();
				trackEvent("hint");
			}
		}

		public void cancel()
		{
			if (MainGame.instance.gameData.isDealing)
			{
				return;
			}
			else
			{
				Debug.Log("On Resign / New Game");
				MainGame.instance.cancelHints();
				UITutorialManager.instance.hide();
				// If a yes/no, new-game or daily challenge panel is already open, a second press
				// does nothing.
				if (MainGame.instance.gameBoard.yesNoPanel.gameObject.activeInHierarchy || MainGame.instance.gameBoard.newGamePanel.gameObject.activeInHierarchy || MainGame.instance.gameBoard.dailyChallengePanel.gameObject.activeInHierarchy)
				{
					return;
				}
				else
				{
					// The analytics label is "retire" for a challenge game that is not being
					// played, and "new" otherwise.
					if (GameData.instance.isChallengeGame && !GameData.instance.isPlaying)
					{
						trackEvent("retire");
					}
					else
					{
						trackEvent("new");
					}
					// Challenge games open the quit panel with empty text keys. A Vegas game in
					// progress gets the Vegas quit prompt. Every other case opens the new-game
					// panel.
					if (GameData.instance.isChallengeGame)
					{
						MainGame.instance.gameBoard.showQuitPanel(string.Empty, string.Empty, string.Empty, true);
					}
					else if (GameData.instance.isPlaying && GameData.instance.currentGameType == SCORING.VEGAS)
					{
						MainGame.instance.gameBoard.showQuitPanel("TEXT_QUIT_VEGAS", "TEXT_QUIT", "TEXT_QUIT_CONTINUE", true);
					}
					else
					{
						MainGame.instance.gameBoard.showNewGame(true);
					}
					MainGame.instance.gameData.playClick();
				}
			}
		}

		public void autoComplete()
		{
			MainGame.instance.log("autoComplete");
			MainGame.instance.doAutoComplete();
			MainGame.instance.gameData.playClick();
			// The auto-complete button is hidden through the board's bottomPanel reference rather
			// than through this instance.
			MainGame.instance.gameBoard.bottomPanel.showAutoComplete(false);
			trackEvent("auto-complete");
		}

		public void showAutoComplete(bool state)
		{
			autoPanel.SetActive(state);
		}

		public void OnSkipAnim()
		{
			showSkipAnim(false);
			MainGame.instance.skipWinAnim();
		}

		/// <summary>
		/// The panel and the skip button are toggled independently, and the button stays hidden
		/// unless it is asked for.
		/// </summary>
		public void showSkipAnim(bool state, bool showSkipBtn = false)
		{
			skipAnimPanel.SetActive(state);
			skipAnimBtn.gameObject.SetActive(showSkipBtn);
		}

		public void showSettings()
		{
			UITutorialManager.instance.hide();
			MainGame.instance.gameBoard.showSettingsPanel(true);
			MainGame.instance.gameData.playClick();
			trackEvent("options");
		}

		public void showThemes()
		{
			UITutorialManager.instance.hide();
			MainGame.instance.gameBoard.showProfilePanel(true);
			MainGame.instance.gameData.playClick();
			trackEvent("profile");
		}

		public void showScoresMoves()
		{
			// The score and moves row follows the showScores preference. On phones the ad button
			// sits at y 195 when the row is hidden and at y 255 when it is shown.
			scoresMovesObject.SetActive(SolitairePrefs.showScores);
			if (Utils.isPhone)
			{
				if (!SolitairePrefs.showScores)
				{
					adButton.transform.localPosition = new Vector3(-240f, 195f);
				}
				else
				{
					adButton.transform.localPosition = new Vector3(-240f, 255f);
				}
			}
		}

		private void trackEvent(string selection)
		{
			// Sends "APP_ITEM_CLICKED" with item_id built from the selection, for example
			// "UI_CLICK_undo", and with room_id and level_cd fixed at 0.
			Dictionary<string, object> eventData = new Dictionary<string, object>();
			eventData.Add("item_id", "UI_CLICK_" + selection);
			eventData.Add("room_id", 0);
			eventData.Add("level_cd", 0);
			SolitaireClient.instance.TrackEvent("APP_ITEM_CLICKED", eventData);
		}
	}
}
