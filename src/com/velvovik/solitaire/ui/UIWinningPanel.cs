/*
 * Runs the end-of-game results panel. `open` shows it, requests a video ad and saves the score
 * panel's position. `showGameOver` picks a headline from the total, slides the panels in, then
 * schedules LeanTween delayed calls on a growing millisecond delay: counting rows, the title
 * stamp, a daily bonus or challenge stars, a coin flight to the balance, one looping action
 * button, the close button and the share button. `activeButton` holds the looping button, which
 * `close`, `showButton` and `onWatchVideo` cancel or replace. `baseCoins`, `coinsEarned`,
 * `coinsClaimed` and `videoAdDisplay` carry coin amounts between `showGameOver`, the video and
 * Facebook handlers and the two balance count-ups. Call `open` before `showGameOver`, because the
 * score panel position it captures is the start of a slide and is restored by `close`.
 */
using UnityEngine;
using UnityEngine.UI;
using com.velvovik.solitaire.data;
using com.velvovik.solitaire.data.state;
using com.velvovik.solitaire.utils;
using com.velvovik.soliatire;
using gs.data;

namespace com.velvovik.solitaire.ui
{
	public class UIWinningPanel : MonoBehaviour
	{
		public Button closeBtn;
		public Button closeWideBtn;
		public GameObject bottomPanel;
		public GameObject topPanel;
		public GameObject panel;
		public GameObject gameOverPanel;
		/// <summary>
		/// Headline whose key `showGameOver` picks from the total thresholds and then renders with
		/// `setText`.
		/// </summary>
		public GameString gameOver;

		public Text coinBalance;
		public GameObject coinImage;

		public Text points;
		public Text time;
		public Text total;
		public Text coinsScore;

		public GameObject bonusPanel;
		public GameObject coinsPanel;
		public Text bonusPanelCoinText;

		public Image star1;
		public Image star2;
		public Image star3;

		public GameObject videoButton;
		public Text watchVideo;
        public GameObject gotchaButton;
		public GameObject replayButton;
        public Text buttonText;

        public GameObject shareButton;
        public GameObject shareImage;
        public Text shareText;

		public Sprite starOn;
		public Sprite starOff;

        /// <summary>
        /// Score panel position captured in `open`. It is the start value of the score panel slide
        /// in `showGameOver` and is put back in `close`.
        /// </summary>
        private Vector3 scorePanelPos;
        /// <summary>
        /// Resting scale of the coin icon (set to one in `Start`). Each pulse scales to 1.5 times
        /// this and returns to it.
        /// </summary>
        private Vector3 baseCoinScale;
        /// <summary>
        /// Balance shown before this win's coins, so the counter can animate upward. `showGameOver`
        /// sets it to `UserState.coins` minus the coins won, `showCoinGainTween` raises it to
        /// `UserState.coins` when its pulse ends, and `onFacebookComplete` resets it.
        /// </summary>
        private int baseCoins;
        /// <summary>
        /// True once the daily bonus panel is scheduled for this result. It suppresses the
        /// challenge stars and keeps the video button from being offered.
        /// </summary>
        private bool hasShowDailyBonus = false;
        /// <summary>
        /// The one action button running the scale loop, or null when none is. `showExit` reads it
        /// to choose between the small and the wide close button.
        /// </summary>
        private GameObject activeButton;

        /// <summary>
        /// Id of the balance count-up tween, with -1 meaning none. It is cancelled before a new
        /// count-up starts so that two tweens never write `coinBalance` at once.
        /// </summary>
        private int tweenCoinCountUpID;

        /// <summary>
        /// Coins offered for watching the video: coins won times `winCoinBonus`. Zero keeps the
        /// video button hidden.
        /// </summary>
        private int coinsEarned = 0;
        /// <summary>
        /// Amount `coinCountUp` animates and reports. `onWatchVideo` sets it to `coinsEarned`,
        /// `onFacebook` clears it, and `onFacebookComplete` sets it to the connect bonus when that
        /// bonus was given.
        /// </summary>
        private int coinsClaimed = 0;
        /// <summary>
        /// Set by `onWatchVideo` so that the next `coinCountUp` adds `coinsClaimed` to
        /// `UserState.coins` exactly once and then clears it.
        /// </summary>
        private bool videoAdDisplay = false;

        /// <summary>
        /// On tablets, scales the panel by `MainGame.UIScale` and sets fixed vertical offsets. On
        /// phones, only screens taller than 2.1 times their width are adjusted.
        /// </summary>
        void Start()
        {
            if (Utils.isPhone == false)
            {
                var rect = panel.GetComponent<RectTransform>();
                panel.transform.localScale = MainGame.UIScale;

                float width = 413;
                // With width 413: 320 - 206.5 - 90 = 23.5, and 23.5 / 0.7 is about 33.57 units for
                // the top offset.
                float topOffset = (320 - width / 2 - 90) / 0.7f;
                float bottomOffset = 120;

                // Y position
                rect.offsetMax = new Vector2(rect.offsetMax.x, topOffset);
                // A negative `offsetMin.y` puts the bottom edge 120 units below its anchor.
                rect.offsetMin = new Vector2(rect.offsetMin.x, -bottomOffset);
                
                gameOverPanel.transform.localPosition = gameOverPanel.transform.localPosition + new Vector3(0, 50, 0);
            }
            else
            {
                // iphone fix for weird resoultions
                var screenRatio = (1d * Screen.height) / (1d * Screen.width);
                Debug.Log("screenRatio: " + screenRatio);

                if (screenRatio > 2.1)
                {
                    Debug.Log("adjust position");
                    // offset off set off screen position to improve game visability 
                    // on big phones.
                    var pos = panel.transform.localPosition;
                    pos.y = -100;
                    panel.transform.localPosition = pos;

                    var rect = panel.GetComponent<RectTransform>();
                    rect.offsetMin = new Vector2(rect.offsetMin.x, 0);

                    // Uses world position, not local, so the bottom panel's world y becomes
                    // exactly 0.
                    var bottomPanelPos = bottomPanel.transform.position;
                    bottomPanelPos.y = 0;
                    bottomPanel.transform.position = bottomPanelPos;                                        
                }
            }

            baseCoinScale = Vector3.one;
        }

        /// <summary>
        /// Escape works only once a close button is visible, that is after `showExit` or
        /// `onWatchVideo`. `close` deactivates this object, so Unity stops calling `Update` and
        /// `OnClose` runs once per showing.
        /// </summary>
        void Update()
        {
            if ((closeWideBtn.gameObject.activeInHierarchy || closeBtn.gameObject.activeInHierarchy) && Input.GetKey(KeyCode.Escape))
            {
                OnClose();
            }
        }

        /// <summary>
        /// Prepares the panel before `showGameOver`. It re-enables `closeBtn`, which `OnClose`
        /// disabled.
        /// </summary>
        public void open()
        {
            gameObject.SetActive(true);
            SolitaireAdManager.instance.requestVideoAd("winning");
            closeBtn.interactable = true;
            // Resets the board's bottom-panel label to the `TEXT_NEW` key and re-renders it.
            MainGame.instance.gameBoard.bottomPanel.newText.orignalText = "TEXT_NEW";
            MainGame.instance.gameBoard.bottomPanel.newText.setText();

            // Must be captured before `showGameOver` starts moving the score panel, otherwise
            // `close` would restore a shifted position.
            scorePanelPos = MainGame.instance.gameBoard.bottomPanel.scorePanel.transform.localPosition;

            // Stays hidden until `showShare` decides whether to show it.
            shareButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// The early return makes repeated calls harmless, since `OnClose`, `onReplay` and
        /// `onGotcha` each call this.
        /// </summary>
        public void close()
        {
			if(!gameObject.activeInHierarchy)
				return;
			
            gameObject.SetActive(false);
			UITutorialManager.instance.hide();

            // Without the cancel, the loop tween would keep scaling a hidden button. The scale is
            // reset to one.
            if (activeButton != null)
            {
                // cancel loop animation
                LeanTween.cancel(activeButton);
                activeButton.transform.localScale = Vector3.one;
            }

			// Hides the best-score markers that `showGameOver` may have turned on.
			MainGame.instance.gameBoard.bottomPanel.hideBest();
			MainGame.instance.gameBoard.bottomPanel.scorePanel.transform.localPosition = scorePanelPos;

            // reposition share button
            if (SolitairePrefs.showScores)
			{
				// Undoes the upward share button shift that showGameOver makes when scores are
				// shown: 40 on a tablet, 50 on a phone.
				shareButton.gameObject	.transform.localPosition -= new Vector3(0, Utils.isPhone ? 50 : 40, 0);
			}
        }

        /// <summary>
        /// Closes the panel, then shows the rate-us prompt if `checkRateUs` allows it, otherwise
        /// the new-game dialog.
        /// </summary>
        public void OnClose()
        {
            close();

            if (MainGame.instance.checkRateUs())
            {
                MainGame.instance.gameBoard.showRateUs();
            }
            else
            {
                MainGame.instance.gameBoard.showNewGame(true);
            }

            closeBtn.interactable = false;

        }

		/// <summary>
		/// Each step is scheduled at the current `delay` in milliseconds, converted to seconds, and
		/// `delay` is then advanced, so the steps play in source order. `startScore` is shown only
		/// in Vegas scoring.
		/// </summary>
		public void showGameOver(int points, int time, int total, int coins, int startScore = 0)
		{
            // hide best score text early
			MainGame.instance.gameBoard.bottomPanel.scoreBest.gameObject.SetActive(false);
			MainGame.instance.gameBoard.bottomPanel.movesBest.gameObject.SetActive(false);
			MainGame.instance.gameBoard.bottomPanel.timeBest.gameObject.SetActive(false);

			gameOverPanel.gameObject.SetActive(false);

            // `UserState.coins` already includes the coins won, so this shows the balance before
            // the win. For example, 1,250 with 50 won shows 1,200.
            coinBalance.text = GameDictionary.instance.getKey("TEXT_PROFILE_COINS") + " " + (UserState.coins - coins).ToString("n0");
            baseCoins = UserState.coins - coins;

			// Vegas totals can be negative. Below 0 is game over, then thresholds at 50, 100 and
			// 200; for example, 120 gives AMAZING. Other scoring uses 500, 2500, 5000 and 7000;
			// for example, 3000 gives WELL_DONE.
			if(GameData.instance.currentGameType == SCORING.VEGAS)
			{
				if(total < 0)
				{
					gameOver.orignalText = "TEXT_WIN_GAME_OVER";
				}
				else if(total < 50)
				{
					gameOver.orignalText = "TEXT_WIN_CONGRATS";
				}
				else if(total < 100)
				{
					gameOver.orignalText = "TEXT_WIN_WELL_DONE";
				}
				else if(total < 200)
				{
					gameOver.orignalText = "TEXT_WIN_AMAZING";
				}
				else
				{
					gameOver.orignalText = "TEXT_WIN_HEROIC";
				}
			}
			else
			{
				if(total < 500)
				{
					gameOver.orignalText = "TEXT_WIN_GAME_OVER";
				}
				else if(total < 2500)
				{
					gameOver.orignalText = "TEXT_WIN_CONGRATS";
				}
				else if(total < 5000)
				{
					gameOver.orignalText = "TEXT_WIN_WELL_DONE";
				}
				else if(total < 7000)
				{
					gameOver.orignalText = "TEXT_WIN_AMAZING";
				}
				else
				{
					gameOver.orignalText = "TEXT_WIN_HEROIC";
				}

                // only show best stats after the player does a winning game...
                if (SolitaireStats.bestScore)
                {
                    MainGame.instance.gameBoard.bottomPanel.scoreBest.gameObject.SetActive(true);
                }
                if (SolitaireStats.bestMoves)
                {
                    MainGame.instance.gameBoard.bottomPanel.movesBest.gameObject.SetActive(true);
                }
                if (SolitaireStats.bestTime)
                {
                    MainGame.instance.gameBoard.bottomPanel.timeBest.gameObject.SetActive(true);
                }
            }

			int delay = 0;

			gameOver.setText();

			// Cleared so each row appears blank until its own count-up starts.
			coinsScore.text = string.Empty;
			this.total.text = string.Empty;
			this.time.text = string.Empty;
			this.points.text = string.Empty;

			closeBtn.gameObject.SetActive(false);
			closeWideBtn.gameObject.SetActive(false);
			gotchaButton.gameObject.SetActive(false);
			replayButton.gameObject.SetActive(false);
			videoButton.gameObject.SetActive(false);

			gameOverPanel.gameObject.SetActive(false);


            // double coins
            watchVideo.text = CoinRewardsConfig.winCoinBonus + "x " + GameDictionary.instance.getKey("TEXT_WIN_COINS");

			star1.gameObject.SetActive(false);
			star2.gameObject.SetActive(false);
			star3.gameObject.SetActive(false);

            // Tablet layout: the win animation layer rises 75, the top panel slides from 710 to
            // 485, and the bottom panel from -900 to -400, each over 0.5 s.
            if (Utils.isPhone == false)
            {
                LeanTween.value(gameObject, (value, e) =>
                {
                    MainGame.instance.gameBoard.winAnimationLayer.transform.localPosition = new Vector3(0, value, 0);
                }, 0, 75, 0.5f).setEase(LeanTweenType.easeInQuad);

                LeanTween.value(gameObject, (value, e) =>
                {
                    GameObject go = (GameObject)e;
                    go.GetComponent<UIWinningPanel>().topPanel.transform.localPosition = new Vector3(0, value, 0);
                }, 710, 485, 0.5f).setEase(LeanTweenType.easeInQuad);

                LeanTween.value(gameObject, (value, e) =>
                {
                    GameObject go = (GameObject)e;
                    go.GetComponent<UIWinningPanel>().bottomPanel.transform.localPosition = new Vector3(0, value, 0);
                }, -900, -400, 0.5f).setEase(LeanTweenType.easeInQuad);

                gameOverPanel.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);

                if (SolitairePrefs.showScores)
                {
                    // move score panel up
                    LeanTween.value(gameObject, (value, e) =>
                    {
                        GameObject go = (GameObject)e;
                        MainGame.instance.gameBoard.bottomPanel.scorePanel.transform.localPosition = new Vector3(0, value, 0);
                    }, scorePanelPos.y, scorePanelPos.y + 330, 0.5f).setEase(LeanTweenType.easeInQuad);

                    // move share button up
                    shareButton.gameObject.transform.localPosition += new Vector3(0, 40, 0);
                }

            }
            else
            {
				LeanTween.value(gameObject, (value, e) =>
				{
					MainGame.instance.gameBoard.winAnimationLayer.transform.localPosition = new Vector3(0, value, 0);
				}, 0, 75, 0.5f).setEase(LeanTweenType.easeInQuad);
				

				// On phones, the top panel drops in from 180 above its current local position.
				LeanTween.value(gameObject, (value, e) =>
				{
					GameObject go = (GameObject)e;
					go.GetComponent<UIWinningPanel>().topPanel.transform.localPosition = new Vector3(0, value, 0);
				}, topPanel.transform.localPosition.y + 180, topPanel.transform.localPosition.y, 0.5f).setEase(LeanTweenType.easeInQuad);

				// Animates the world y from 500 below its current value up to 0, keeping x.
				LeanTween.value(gameObject, (value, e) =>
				{
					GameObject go = (GameObject)e;
					var p = go.GetComponent<UIWinningPanel>().bottomPanel.transform.position;
					go.GetComponent<UIWinningPanel>().bottomPanel.transform.position = new Vector3(p.x, value, 0);
				}, bottomPanel.transform.position.y - 500, 0, 0.5f).setEase(LeanTweenType.easeInQuad);
				                
                if (SolitairePrefs.showScores)
                {
                    // move score panel up
                    LeanTween.value(gameObject, (value, e) =>
                    {
                        GameObject go = (GameObject)e;
                        MainGame.instance.gameBoard.bottomPanel.scorePanel.transform.localPosition = new Vector3(0, value, 0);
                    }, scorePanelPos.y, scorePanelPos.y + 340, 0.5f).setEase(LeanTweenType.easeInQuad);

                    // move share button up
                    shareButton.gameObject.transform.localPosition += new Vector3(0, 50, 0);
                }
            }
			
			// The first row starts at 750 ms, after the 0.5 s slide-ins finish.
			delay += 750;

			// Vegas uses the points text for the start score and the time text for points. The win
			// or lose sound depends on whether the total is above zero.
			if(GameData.instance.currentGameType == SCORING.VEGAS)
			{
				// vegas no timer
				LeanTween.delayedCall(gameObject, delay / 1000.0f, new System.Action(playCountUp));
				LeanTween.value(gameObject, (value, e) =>
				{
					GameObject go = (GameObject)e;
					go.GetComponent<UIWinningPanel>().points.text =  GameDictionary.instance.getKey("TEXT_WIN_START") + " " + ((int)value).ToString("n0");
				}, 0, startScore, 0.3f).setDelay(delay / 1000.0f).setEase(LeanTweenType.easeInQuad);	

				LeanTween.value(gameObject, (value, e) =>
				{
					GameObject go = (GameObject)e;
					go.GetComponent<UIWinningPanel>().points.transform.localScale = new Vector3(value, value, value);
				}, 0, 1, 0.3f).setDelay(delay / 1000.0f).setEase(LeanTweenType.easeInQuad);	
				delay += 400;	
				
				LeanTween.delayedCall(gameObject, delay / 1000.0f, new System.Action(playCountUp));
				LeanTween.value(gameObject, (value, e) =>
				{
					GameObject go = (GameObject)e;
					go.GetComponent<UIWinningPanel>().time.text =  GameDictionary.instance.getKey("TEXT_WIN_POINTS") + " " + ((int)value).ToString("n0");
				}, 0, points, 0.3f).setDelay(delay / 1000.0f).setEase(LeanTweenType.easeInQuad);	

				LeanTween.value(gameObject, (value, e) =>
				{
					GameObject go = (GameObject)e;
					go.GetComponent<UIWinningPanel>().time.transform.localScale = new Vector3(value, value, value);
				}, 0, 1, 0.3f).setDelay(delay / 1000.0f).setEase(LeanTweenType.easeInQuad);	
				
				if(total > 0)
					LeanTween.delayedCall(gameObject, delay / 1000.0f, new System.Action(playWinner));
				else
					LeanTween.delayedCall(gameObject, delay / 1000.0f, new System.Action(playLoser));
				
				delay += 400;	
			}
			else
			{
				// standard, score and  moves
				LeanTween.delayedCall(gameObject, delay / 1000.0f, new System.Action(playCountUp));
				LeanTween.value(gameObject, (value, e) =>
				{
					GameObject go = (GameObject)e;
					go.GetComponent<UIWinningPanel>().points.text = GameDictionary.instance.getKey("TEXT_WIN_POINTS") + " " + ((int)value).ToString("n0");
				}, 0, points, 0.3f).setDelay(delay / 1000.0f).setEase(LeanTweenType.easeInQuad);	

				LeanTween.value(gameObject, (value, e) =>
				{
					GameObject go = (GameObject)e;
					go.GetComponent<UIWinningPanel>().points.transform.localScale = new Vector3(value, value, value);
				}, 0, 1, 0.3f).setDelay(delay / 1000.0f).setEase(LeanTweenType.easeInQuad);	
				delay += 400;	

				// A time of zero or less skips the time row and plays the lose sound instead. The
				// total then appears 400 ms earlier.
				if(time > 0)
				{
					LeanTween.delayedCall(gameObject, delay / 1000.0f, new System.Action(playCountUp));
					LeanTween.value(gameObject, (value, e) =>
					{
						GameObject go = (GameObject)e;
						go.GetComponent<UIWinningPanel>().time.text = GameDictionary.instance.getKey("TEXT_WIN_TIME") + " " + ((int)value).ToString("n0");
					}, 0, time, 0.3f).setDelay(delay / 1000.0f).setEase(LeanTweenType.easeInQuad);	

					LeanTween.value(gameObject, (value, e) =>
					{
						GameObject go = (GameObject)e;
						go.GetComponent<UIWinningPanel>().time.transform.localScale = new Vector3(value, value, value);
					}, 0, 1, 0.3f).setDelay(delay / 1000.0f).setEase(LeanTweenType.easeInQuad);	
					delay += 400;	
				
					LeanTween.delayedCall(gameObject, delay / 1000.0f, new System.Action(playWinner));
				}
				else
				{
					LeanTween.delayedCall(gameObject, delay / 1000.0f, new System.Action(playLoser));
				}
			}


			// Timeline for standard scoring with time: points at 750 ms, time at 1150, win sound
			// and total at 1550, title at 1950. The next step starts at 2350.
			LeanTween.value(gameObject, (value, e) =>
			{
				GameObject go = (GameObject)e;
				go.GetComponent<UIWinningPanel>().total.text =  GameDictionary.instance.getKey("TEXT_WIN_TOTAL") + " " + ((int)value).ToString("n0");
			}, 0, total, 0.3f).setDelay(delay / 1000.0f).setEase(LeanTweenType.easeInQuad);	

			LeanTween.value(gameObject, (value, e) =>
			{
				GameObject go = (GameObject)e;
				go.GetComponent<UIWinningPanel>().total.transform.localScale = new Vector3(value, value, value);
			}, 0, 1, 0.3f).setDelay(delay / 1000.0f).setEase(LeanTweenType.easeInQuad);	
			
			delay += 400;	

			// `showTitle` stamps and reveals the game-over headline after the total row.
			LeanTween.delayedCall(bonusPanel, delay / 1000.0f, new System.Action(showTitle));
			delay += 400;
			
			// Hidden now. Their tweens' `setOnStart` callbacks switch them on when the scale tween
			// begins.
			bonusPanel.SetActive(false);
			coinsPanel.SetActive(false);

            hasShowDailyBonus = false;

            // A daily bonus applies to non-challenge 1card and 3card games while `wonToday` is at
            // most `numDailyBonus`. For example, a limit of 3 allows `wonToday` values 0 through
            // 3.
            if (MainGame.instance.gameData.gameType == "1card" || MainGame.instance.gameData.gameType == "3card")	
            {
                if (!MainGame.instance.gameData.isChallengeGame && UserState.wonToday <= CoinRewardsConfig.numDailyBonus)
                {
                    star1.gameObject.SetActive(false);
                    star2.gameObject.SetActive(false);
                    star3.gameObject.SetActive(false);

                    bonusPanelCoinText.text = "x" + CoinRewardsConfig.dailyBonusMultiplier.ToString();
                    hasShowDailyBonus = true;
                    MainGame.instance.gameData.playStamp();
                    LeanTween.value(bonusPanel, (value, e) =>
                    {
                        GameObject go = (GameObject)e;
                        bonusPanel.transform.localScale = new Vector3(value, value, value);
                    }, 0.1f, 1, 0.3f).setOnStart(() =>
                    {
                        bonusPanel.SetActive(true);
                    }
                    ).setDelay(delay / 1000.0f).setEase(LeanTweenType.easeOutBounce);
                    delay += 400;
                }
            }

            if(!hasShowDailyBonus)
            {
                // Stars are set only for challenge games with a result other than -1. Sprites are
                // chosen up front; `starsGained` values outside 0 to 3 leave the sprites as they
                // were.
                if(GameData.instance.isChallengeGame && GameData.instance.starsGained != -1)
                {
                    switch(GameData.instance.starsGained)
                    {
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

                    // Each star stamps in 250 ms after the previous one.
                    LeanTween.delayedCall(gameObject, delay / 1000.0f, new System.Action(showStar1));
                    delay += 250;
                    LeanTween.delayedCall(gameObject, delay / 1000.0f, new System.Action(showStar2));
                    delay += 250;
                    LeanTween.delayedCall(gameObject, delay / 1000.0f, new System.Action(showStar3));
                    delay += 250;
                }
                else
                {
                    star1.gameObject.SetActive(false);
                    star2.gameObject.SetActive(false);
                    star3.gameObject.SetActive(false);
                    delay += 100;
                }
            }

            // Reset so the video button never offers a previous game's coins.
            coinsEarned = 0;

			// When coins were won, the coins panel bounces in. After 400 ms a coin flies to the
			// balance for 0.75 s and the balance counts up, which is why 1000 ms is reserved.
			if (coins > 0)
			{
				coinsScore.text = coins.ToString();
                coinsEarned = coins * CoinRewardsConfig.winCoinBonus;

				MainGame.instance.gameData.playStamp();
				LeanTween.value(coinsPanel, (value, e) =>
				{
					GameObject go = (GameObject)e;
					coinsPanel.transform.localScale = new Vector3(value, value, value);
				}, 0.1f, 1, 0.3f).setOnStart(() =>
				{
					coinsPanel.SetActive(true);
				}
				).setDelay(delay / 1000.0f).setEase(LeanTweenType.easeOutBounce);
				delay += 400;

				LeanTween.delayedCall(bonusPanel, delay / 1000.0f, new System.Action(showCoinGain));
				delay += 1000;
			}

            // `showExit` runs 500 ms after `showButton` and reads the `activeButton` that
            // `showButton` just chose.
            LeanTween.delayedCall(bonusPanel, delay / 1000.0f, new System.Action(showButton));
            delay += 500;

            LeanTween.delayedCall(bonusPanel, delay / 1000.0f, new System.Action(showExit));
            delay += 500;

            // show share button
            if (MainGame.instance.facebookConnect.isLoggedIn == false && SolitaireClient.instance.isConnected
                && SolitaireClient.instance.isSocialConnected == false)
            {
                LeanTween.delayedCall(bonusPanel, delay / 1000.0f, new System.Action(showShare));
                delay += 500;
            }

			// Unlike the other steps, this call is not tied to a game object.
			LeanTween.delayedCall((delay / 1000.0f), new System.Action(showTutorial));
		}

        public void playWinner()
        {
            MainGame.instance.gameData.playWinner();
        }

        public void playLoser()
        {
            MainGame.instance.gameData.playLoser();
        }

        public void playCountUp()
        {
            MainGame.instance.gameData.playCountUp();
        }

        /// <summary>
        /// Stamp sound plus the game-over headline, run after the total row.
        /// </summary>
        public void showTitle()
        {
            MainGame.instance.gameData.playStamp();
            gameOverPanel.gameObject.SetActive(true);            
        }

        /// <summary>
        /// When logged in, hides the button and sets the text to the share reward. Otherwise it
        /// shows the button with the connect bonus, plus `shareImage` only if the user has never
        /// connected to Facebook.
        /// </summary>
        public void showShare()
        {
            if (MainGame.instance.facebookConnect.isLoggedIn)
            {
                shareButton.gameObject.SetActive(false);
                shareText.text = "+" + CoinRewardsConfig.facebookShare;
            }
            else
            {
                shareButton.gameObject.SetActive(true);
                if (UserState.hasConnectedToFacebook)
                {
                    shareImage.SetActive(false);
                }
                else
                {
                    shareImage.SetActive(true);
                }
                shareText.text = "+" + CoinRewardsConfig.facebookConnectBonus;
            }
        }

		/// <summary>
		/// Sends the `FIRST_WIN` event each time it runs. It starts the mystery box tutorial under
		/// the same affordability-and-unlock test that makes `showButton` pick the gotcha button.
		/// </summary>
		private void showTutorial()
		{
            SolitaireClient.instance.TrackEvent("FIRST_WIN", null);

            // user can unlock mystery box
            if (SolitaireClient.instance.config.Opt<int>("boxCost") <= UserState.coins
                && ThemeLoader.instance.checkUnlocks())
            {
                // show tutorial for unboxing for the first time!
                UITutorialManager.instance.showStep("PROFILE_MYSTERY");
            }          
		}

		/// <summary>
		/// Flies a coin from the coins score text to the coin icon over 0.75 s, then runs the
		/// balance count-up.
		/// </summary>
		public void showCoinGain()
		{
			playCoinAnim(coinsScore.gameObject, new System.Action(showCoinGainTween), 0.75f);
		}

		/// <summary>
		/// Counts the balance from `baseCoins` to `UserState.coins` over 0.2 s while the icon
		/// pulses to 1.5 times and back. For example, 1,200 counts to 1,250. When the pulse ends,
		/// `baseCoins` takes the new balance so later count-ups start there.
		/// </summary>
		public void showCoinGainTween()
		{
            // Finishing the icon's earlier tweens and resetting its scale keeps repeated pulses
            // from compounding above the rest scale.
            LeanTween.cancel(coinImage, true);
            coinImage.transform.localScale = baseCoinScale;

            if (tweenCoinCountUpID != -1)
            {
                LeanTween.cancel(tweenCoinCountUpID);
                tweenCoinCountUpID = -1;
            }

            float fDuration = 0.2f;
            tweenCoinCountUpID = LeanTween.value(baseCoins, UserState.coins, fDuration)
                .setOnUpdate((float val) =>
                {
                    coinBalance.text = GameDictionary.instance.getKey("TEXT_PROFILE_COINS") + " " + ((int)val).ToString("n0");
                }).id; ;

            Vector3 scale = new Vector3(baseCoinScale.x * 1.5f, baseCoinScale.y * 1.5f, baseCoinScale.z * 1.5f);
            LeanTween.scale(coinImage, scale, fDuration).setEase(LeanTweenType.linear)
            .setOnComplete(()=>{
                baseCoins = UserState.coins;
                LeanTween.scale(coinImage, baseCoinScale, fDuration).setEase(LeanTweenType.linear);
            });
		}

		/// <summary>
		/// Each star method plays the stamp sound and reveals its star. They are scheduled 250 ms
		/// apart.
		/// </summary>
		public void showStar1()
		{
			MainGame.instance.gameData.playStamp();		
			star1.gameObject.SetActive(true);
		}

		public void showStar2()
		{
			MainGame.instance.gameData.playStamp();
			star2.gameObject.SetActive(true);
		}

		public void showStar3()
		{
			MainGame.instance.gameData.playStamp();
			star3.gameObject.SetActive(true);
		}

		/// <summary>
		/// Stamp sound plus the bonus panel. `showGameOver` itself reveals the panel through a
		/// tween `setOnStart` instead.
		/// </summary>
		public void showBonusPanel()
		{
			MainGame.instance.gameData.playStamp();
			bonusPanel.SetActive(true);
		}

		public void showCoins()
		{
			MainGame.instance.gameData.playStamp();
			coinsPanel.SetActive(true);
		}

        /// <summary>
        /// With no action button, the wide close button appears. Otherwise the small one appears
        /// beside the action button. Both bounce from 0.01 to 0.5 scale over 0.5 s.
        /// </summary>
        public void showExit()
        {            
            MainGame.instance.gameData.playStamp();

            if (activeButton == null)
            {
                LeanTween.value(coinsPanel, (value, e) =>
                {
                    GameObject go = (GameObject)e;
                    closeWideBtn.transform.localScale = new Vector3(value, value, value);
                }, 0.01f, 0.5f, 0.5f).setEase(LeanTweenType.easeOutBounce);

                // Scale is set before activation so the button shows small until the tween's first
                // update.
                closeWideBtn.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                closeWideBtn.gameObject.SetActive(true);
            }
            else
            {
                LeanTween.value(coinsPanel, (value, e) =>
                {
                    GameObject go = (GameObject)e;
                    closeBtn.transform.localScale = new Vector3(value, value, value);
                }, 0.01f, 0.5f, 0.5f).setEase(LeanTweenType.easeOutBounce);

                closeBtn.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
               
                closeBtn.gameObject.SetActive(true);
            }
        }       

        /// <summary>
        /// Picks one action button in priority order: mystery box when affordable and unlocks
        /// exist, then replay for challenge games, then the 4x video offer. The video needs no
        /// daily bonus, a connection, coins earned and a ready ad. Otherwise no button is picked.
        /// </summary>
        public void showButton()
        {
            MainGame.instance.gameData.playStamp();

            // Stops the previous button's loop and clears it, so only one button ever animates.
            if (activeButton != null)
            {
                // cancel loop animation
                LeanTween.cancel(activeButton);
                activeButton.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                activeButton = null;
            }

            gotchaButton.gameObject.SetActive(false);
            replayButton.gameObject.SetActive(false);
            videoButton.gameObject.SetActive(false);

            // Mystery box
            if (SolitaireClient.instance.config.Opt<int>("boxCost") <= UserState.coins
                && ThemeLoader.instance.checkUnlocks())
            {
                activeButton = gotchaButton;
            }
            // Replay button
            else if (GameData.instance.isChallengeGame)
            {
                activeButton = replayButton;
            }
            // Video Button
            else if (hasShowDailyBonus == false && 
                SolitaireClient.instance.isConnected && coinsEarned > 0 && 
                SolitaireAdManager.instance.videoAdReady4x)
            {                
                activeButton = videoButton;
            }

            // do nothing
            else
            {
                activeButton = null;
                return;
            }

            // Pops the chosen button from 0.1 to full size with a bounce, then starts the endless
            // pulse loop.
            LeanTween.value(activeButton, (value, e) =>
            {
                GameObject go = (GameObject)e;
                activeButton.transform.localScale = new Vector3(value, value, value);
            }, 0.1f, 1, 0.5f).setEase(LeanTweenType.easeOutBounce).setOnStart(() =>
            {
                activeButton.SetActive(true);
                activeButton.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            }
            ).setOnComplete(() => {
                doButtonLoopUp();
            });
        }

        /// <summary>
        /// `doButtonLoopUp` and `doButtonLoopDown` call each other: up from 1 to 1.1 over 0.75 s,
        /// down over 0.5 s. The tweens are owned by `activeButton`, so
        /// `LeanTween.cancel(activeButton)` ends the chain, and a null `activeButton` stops it
        /// here.
        /// </summary>
        public void doButtonLoopUp()
        {
            if (activeButton == null)
                return;

            LeanTween.value(activeButton, (value, e) =>
            {
                GameObject go = (GameObject)e;
                activeButton.transform.localScale = new Vector3(value, value, value);
            }, 1f, 1.1f, 0.75f).setOnComplete(() => {
                doButtonLoopDown();
            });
        }

        public void doButtonLoopDown()
        {
            LeanTween.value(activeButton, (value, e) =>
            {
                GameObject go = (GameObject)e;
                activeButton.transform.localScale = new Vector3(value, value, value);
            }, 1.1f, 1f, 0.5f).setOnComplete(() => {
                doButtonLoopUp();
            });
        }

        /// <summary>
        /// Records the offered coins for `coinCountUp` and shows the ad with that amount. It then
        /// rechooses the buttons: mystery box, replay, or else just the wide close button.
        /// </summary>
        public void onWatchVideo()
        {
            // `coinCountUp` credits this amount once, because `videoAdDisplay` is set just below.
            coinsClaimed = coinsEarned;
            videoAdDisplay = true;
            
            SolitaireAdManager.instance.showVideoAd("coin bonus", false, coinsEarned);
            
            // Cancel loop if running
            if (activeButton != null)
            {
                // cancel loop animation
                LeanTween.cancel(activeButton);
                activeButton.transform.localScale = Vector3.one;
            }
            
            if (SolitaireClient.instance.config.Opt<int>("boxCost") <= UserState.coins
                && ThemeLoader.instance.checkUnlocks())
            {
                gotchaButton.gameObject.SetActive(true);
                replayButton.gameObject.SetActive(false);
                videoButton.gameObject.SetActive(false);             
                activeButton = gotchaButton;
            }
            // Replay
            else if (GameData.instance.isChallengeGame)
            {
                gotchaButton.gameObject.SetActive(false);
                replayButton.gameObject.SetActive(true);
                videoButton.gameObject.SetActive(false);

                replayButton = gotchaButton; // bit of a hack
            }
            // Video
            else
            {
                gotchaButton.gameObject.SetActive(false);
                replayButton.gameObject.SetActive(false);
                videoButton.gameObject.SetActive(false);

                closeWideBtn.gameObject.SetActive(true);
                closeBtn.gameObject.SetActive(false);
            }
            
            doButtonLoopUp();
        }

        /// <summary>
        /// Hides the tutorial and closes the panel before replaying the same deal, then plays a
        /// click and logs the replay event.
        /// </summary>
        public void onReplay()
        {
			UITutorialManager.instance.hide();

            close();
            MainGame.instance.replayGame();
            MainGame.instance.gameData.playClick();
			
			SolitaireClient.instance.TrackEvent("replay-deck", null);
		}

        /// <summary>
        /// Closes the panel and opens the mystery box screen with a click sound and an analytics
        /// event.
        /// </summary>
        public void onGotcha()
        {
            close();
			UITutorialManager.instance.hide();

			MainGame.instance.gameBoard.showGotcha();
            MainGame.instance.gameData.playClick();

			SolitaireClient.instance.TrackEvent("mystery-box", null);
		}
        #region facebook

        public void onFacebook()
        {
            UITutorialManager.instance.hide();

            // Cleared so the balance count-up adds nothing unless `onFacebookComplete` grants the
            // connect bonus.
            coinsClaimed = 0;

            if (MainGame.instance.facebookConnect.isLoggedIn == false)
            {
                // Starts login only when not logged in. The result comes back through
                // `onFacebookComplete` or `onFacebookError`.
                MainGame.instance.facebookConnect.Login(onFacebookComplete, onFacebookError);
            }
        }

        public void onFacebookShareComplete()
        {
            MainGame.instance.gameBoard.showCoinGain(CoinRewardsConfig.facebookShare);
        }

        /// <summary>
        /// When the connect bonus was granted, `baseCoins` drops by the bonus so a later count-up
        /// rises to the true balance. For example, 1,300 with a 100 bonus shows 1,200 first.
        /// </summary>
        public void onFacebookComplete()
        {
            if(MainGame.instance.facebookConnect.coinBonusGiven)
            {
                coinsClaimed = CoinRewardsConfig.facebookConnectBonus;
                baseCoins = UserState.coins - coinsClaimed;                
            }
            else
            {
                baseCoins = UserState.coins;
            }

            coinBalance.text = GameDictionary.instance.getKey("TEXT_PROFILE_COINS") + " " + baseCoins.ToString("n0");
            
            if(MainGame.instance.facebookConnect.isLoggedIn)
            {
                shareButton.gameObject.SetActive(false);
                shareText.text = "+" + CoinRewardsConfig.facebookShare;
            }
            else
            {
                shareText.text = "+" + CoinRewardsConfig.facebookConnectBonus;
            }
        }

        /// <summary>
        /// Hides the ad shield after a failed login.
        /// </summary>
        public void onFacebookError()
        {
            MainGame.instance.adShield.SetActive(false);
        }
        #endregion

		/// <summary>
		/// Loads the coin prefab from Resources on each call. If it is missing, the method returns
		/// and the callback never runs, so no count-up follows. Otherwise the coin starts at
		/// `goCoinStart`'s world position, shrinks to 0.4 while moving to the coin icon, and is
		/// destroyed before the callback runs.
		/// </summary>
		public void playCoinAnim(GameObject goCoinStart, System.Action callback, float fDuration = 0.5f, float scale = 1f)
		{
			Vector3 posStart = goCoinStart.transform.position;
			Vector3 posEnd = coinImage.transform.position;

            Vector3 toScale = new Vector3(0.4f, 0.4f, 0.4f);

			GameObject prefab = Resources.Load("prefabs/CoinCanvasAnim") as GameObject;

			if (prefab == null)
			{
				return;
			}

			GameObject go = Object.Instantiate(prefab);

            // Parenting under `panel` keeps the coin in the panel's canvas. The world position is
            // set right after.
            go.transform.SetParent(panel.transform);
			go.transform.position = posStart;
            go.transform.localScale = new Vector3(scale, scale, scale);

            // ref 262 replaced legacy sounds with new ones
            if (SolitairePrefs.playSounds)
			{
				MainGame.instance.gameData.playCoinGain();
			}

			LeanTween.scale(go, toScale, fDuration).setEase(LeanTweenType.easeOutQuad);
			LeanTween.move(go, posEnd, fDuration).setEase(LeanTweenType.easeOutQuad).setOnCompleteParam(go).setOnComplete((object obj)=>{
				GameObject.DestroyImmediate((GameObject)obj);
				if(callback != null)
				callback();
			}, go);
		}

        /// <summary>
        /// Counts the balance from `baseCoins` to `baseCoins` plus `coinsClaimed` over 0.2 s with
        /// an icon pulse. For example, 1,250 with 100 claimed counts to 1,350. `baseCoins` itself
        /// is not updated here.
        /// </summary>
        public void coinCountUp()
        {
            LeanTween.cancel(coinImage, true);
            coinImage.transform.localScale = baseCoinScale;

            if (tweenCoinCountUpID != -1)
            {
                LeanTween.cancel(tweenCoinCountUpID);
                tweenCoinCountUpID = -1;
            }

            float fDuration = 0.2f;

            int startingPoint = baseCoins;

            // Adds the video reward to the stored balance only once per `onWatchVideo`, because
            // the flag is cleared right away.
            if (videoAdDisplay)
            {                
                UserState.coins += coinsClaimed;
                videoAdDisplay = false;
            }

            AchievementManager.instance.coinsEarnt(coinsClaimed);
            // Shows the raw balance until the count-up tween's first update replaces it with the
            // labeled, formatted value.
            coinBalance.text = UserState.coins.ToString();

            tweenCoinCountUpID = LeanTween.value(startingPoint, startingPoint + coinsClaimed, fDuration)
                .setOnUpdate((float val) =>
                {
                    coinBalance.text = GameDictionary.instance.getKey("TEXT_PROFILE_COINS") + " " + ((int)val).ToString("n0");
                }).id; ;

            Vector3 scale = new Vector3(baseCoinScale.x * 1.5f, baseCoinScale.y * 1.5f, baseCoinScale.z * 1.5f);
            LeanTween.scale(coinImage, scale, fDuration).setEase(LeanTweenType.linear)
            .setOnComplete(() => {                
                LeanTween.scale(coinImage, baseCoinScale, fDuration).setEase(LeanTweenType.linear);
            });
        }
    }
}
