/*
 * Keeps the settings panel in step with SolitairePrefs. When the panel opens, open() sets setUp,
 * shows the panel and calls BindUI, which copies every preference into the toggles and On/Off
 * labels without firing their callbacks. Each toggle handler then writes its preference back,
 * recolours its labels and sends an APP_ITEM_CLICKED analytics event. Draw count, Vegas scoring
 * and Vegas cumulative go through a yes/no dialog: yes retires the current game and starts a new
 * one, and no flips the toggle and the preference back. While a dialog is up, the shared
 * doingChange flag and the disabled close button stop those handlers and Escape from running
 * again.
 */
#define DEBUG
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using com.velvovik.soliatire;
using com.velvovik.solitaire.data;
using com.velvovik.solitaire.ui;
using com.velvovik.solitaire.utils;
using com.velvovik.solitaire.data.state;
using QuameVio.PandaPop.GS2;
using Soomla.Store;

namespace com.velvovik.solitaire.ui
{
	/**
	 * UISettings
	 *
	 * Handle all setting panel updates / interactions.
	 */
	public class UISettings : MonoBehaviour
	{
	
		/// <summary>
		/// Made non-interactable while a confirmation dialog is up and after OnClose. Update reads
		/// this flag before letting Escape close the panel, and open sets it back to interactable.
		/// </summary>
		public Button closeBtn;
		public GameObject panel;
		public GameObject ad;
		public GameObject leaderboard;// SUB USE BUTTON- Leaderboard Menu
	
		// 1 or 3 card setting
		public Toggle draw1Cards;
		public Toggle draw3Cards;
	
		// Left or Right handede
		public Toggle leftHand;
		public Toggle rightHand;
	
		// Animation speed
		public Toggle animSlow;
		public Toggle animFast;
		public Toggle animNone;
	
		// Scroing
		public Toggle scoreMoves;
		public Toggle musicOnOff;
		public Toggle soundsOnOff;
		public Toggle vegasToggle;
		public Toggle vegasCumulative;// SUB USE VEGAS MODE- Vega's cumulative
		
		public GameObject scrollContainer;
	
		public Text clientID;
	
		// Defaults
		public Text draw1CardsText;
		public Text draw3CardsText;
		public Text leftHandText;
		public Text rightHandText;
		public Text animSlowText;
		public Text animFastText;
		public Text animNoneText;
		public Text facebookID;
		public Text version;
		// Defaults
		public Text soundsOn;
		public Text soundsOff;
		public Text musicOn;
		public Text musicOff;
		public Text scoringOn;
		public Text scoringOff;
		public Text vegasOn;
		public Text vegasOff;
		public Text cumulativeOn;// SUB USE VEGAS MODE CUMULATIVE- Vega's cumulative
		public Text cumulativeOff;// SUB USE VEGAS MODE CUMULATIVE- Vega's cumulative
		public Text languageText;


		// Game Center

		public GameObject gameCenter;
		public Text gameCenterText;
		public Image gameCenterIcon;
		public Sprite spriteApple;
		public Sprite spriteGoogle;
		public GameObject gameCenterAchievement;

		public GameObject resetObj;
		public GameObject facebookObj;
		
		public GameObject shareImage;
		public Text shareText;

		/// <summary>
		/// doingChange is true while a draw, Vegas or cumulative confirmation is pending, and those
		/// handlers return at once while it is set. Both the yes and the no callbacks clear it.
		/// setUp is true from open until BindUI finishes, and handlers reached while it is true
		/// skip their confirmation dialogs.
		/// </summary>
		private bool doingChange, setUp;

		// The game's score before cumulative Vegas put its own in, for a cancelled change.
		private int scoreBeforeCumulative;
		
		/// <summary>
		/// Start shows this only when the purchase manager reports that restoring purchases is
		/// available.
		/// </summary>
		public GameObject buttonRestorePurcahses;

		/// <summary>
		/// Blocks the panel from the moment OnRestorePurchases starts until RestorePurchaseResponse
		/// runs.
		/// </summary>
		public GameObject adShield;

		public UIErrorDialog errorDialog;
		
		// LIFETIME
		/////////////////////////////////////////////////
		
		
		/**
		 * Start
		 *
		 */
		void Start ()
		{
			buttonRestorePurcahses.SetActive (GameGlobal.purchaseManager.RestorePurchasesAvailable ());

			// Non-phone layout: scales the panel and the ad holder by MainGame.UIScale, gives the
			// ad holder a fixed size, then moves the panel's top and bottom edges.
			if (!Utils.isPhone)
			{

				RectTransform myRect = panel.GetComponent<RectTransform>();

				// Scale panel
				panel.transform.localScale = MainGame.UIScale;

				// Scale ad holder
				ad.transform.localScale = new Vector3(MainGame.UIScale.x, 1, 1);
				ad.GetComponent<RectTransform>().sizeDelta = new Vector3(640, 90);

				// Pull the top of the panel to fit with the ad
				float aWidth = 413;
				// Worked through: (320 - 413/2 - 90) / 0.7 = (320 - 206.5 - 90) / 0.7 = 23.5 / 0.7
				// ≈ 33.57, which becomes the panel's top offset.
				float leftOver = (320 - (aWidth / 2) - 90)/0.7f;

				float botDist = (120);
				myRect.offsetMax = new Vector2(myRect.offsetMax.x, leftOver);
				// Pushes the bottom edge 120 units below its anchor.
				myRect.offsetMin = new Vector2(myRect.offsetMin.x, -botDist);

			}
			else
			{

				// Multiplying by 1.0 makes the division floating point. With two ints, 2400/1080
				// would truncate to 2 and miss the > 2.1 check, while in doubles it is about 2.22.
				double aspectRatio = 1.0 * Screen.height / Screen.width;
				
				// Only very tall phone screens get this: the panel is lowered to y = -100 and its
				// bottom offset is set to 0.
				if (aspectRatio > 2.1)
				{
					Vector3 newPos = panel.transform.localPosition;
					newPos.y = -100;
					panel.transform.localPosition = newPos;

					RectTransform myRect = panel.GetComponent<RectTransform>();
					myRect.offsetMin = new Vector2(myRect.offsetMin.x, 0);
				}
				
			}

		}
		
		void Update()
		{
			// Escape closes the panel only when the close button is visible and interactable and
			// the board's yes/no panel is hidden. A pending confirmation can therefore only be
			// ended through its own buttons.
			if(closeBtn.gameObject.activeInHierarchy && Input.GetKeyUp(KeyCode.Escape) && closeBtn.interactable && !MainGame.instance.gameBoard.yesNoPanel.gameObject.activeInHierarchy)
			{
				OnClose();
            }
		}
		
		/**
		 * Show the settings panel and bind to the UI
		 *
		 */
		public void open()
		{
			

			// Set before BindUI so that any handler reached during binding skips its confirmation.
			// BindUI clears it at its end.
			setUp = true;

			gameObject.SetActive(true);
			leaderboard.SetActive (false);// SUB USE BUTTON- Leaderboard Menu
			closeBtn.interactable = true;
			
			// An interstitial is requested every time the panel opens.
			SolitaireAdManager.instance.requestInterstitial();

			BindUI();
		}// open

		/**
		 * Update the UI fromt he GameData.
		 */
		public void BindUI()
		{
			// The second argument of Toggle.Set is false, which updates isOn without invoking
			// onValueChanged. That keeps binding from re-entering the On... handlers.
			scoreMoves.Set(SolitairePrefs.showScores, false);
			soundsOnOff.Set(SolitairePrefs.playSounds, false);
			// Set again in the scoring block below, and that later value wins. In Standard mode
			// the toggle ends up off even if the stored cumulative preference is true.
			vegasCumulative.Set(SolitairePrefs.vegasCumulative, false);
			musicOnOff.Set(SolitairePrefs.playMusic, false);
			clientID.text = GameDictionary.instance.getKey("TEXT_CLIENT_ID") + " " + SolitaireClient.instance.ClientId;

			if (SolitaireClient.instance.isSocialConnected)
				facebookID.text = "FBID: " + SolitaireClient.instance.client.SocialId;
			else
				facebookID.text = string.Empty;

			// Shows the localized prefix, TrackedBundleVersion.Current and a literal "P".
			version.text = GameDictionary.instance.getKey("TEXT_VERSION") + " " + TrackedBundleVersion.Current + "P";

			// Cards turned
			if (SolitairePrefs.cardsTurned == 1)
			{
				// A cardsTurned of 1 selects draw 1. Any other value, 3 included, selects draw 3.
				// The selected option's label turns black and the other gets the light blue
				// unselected colour.
				draw1Cards.Set(true, false);
				draw3Cards.Set(false, false);
				
				draw1CardsText.color = Color.black;
				draw3CardsText.color = new UnityEngine.Color(146/255f, 155/255f, 1f);
			}
			else
			{
				draw1Cards.Set(false, false);
				draw3Cards.Set(true, false);
				
				draw1CardsText.color = new UnityEngine.Color(146/255f, 155/255f, 1f);
				draw3CardsText.color = Color.black;
			}

			// Right handed user
			if (SolitairePrefs.isRightHand)
			{
				leftHand.Set(false, false);
				rightHand.Set(true, false);
				
				rightHandText.color = Color.black;
				leftHandText.color = new UnityEngine.Color(146/255f, 155/255f, 1f);
			}
			else
			{
				leftHand.Set(true, false);
				rightHand.Set(false, false);
				
				rightHandText.color = new UnityEngine.Color(146/255f, 155/255f, 1f);
				leftHandText.color = Color.black;
			}
			
			// Animation speed
			switch (SolitairePrefs.animationSpeed)
			{
			// Exactly one of the three speed toggles ends up on. If the value matches none of the
			// three cases, the toggles and colours keep their previous state.
			case ANIM_SPEED.OFF:
				animSlow.Set(false, false);
				animFast.Set(false, false);
				animNone.Set(true, false);
				
				animSlowText.color = new UnityEngine.Color(146/255f, 155/255f, 1f);
				animFastText.color = new UnityEngine.Color(146/255f, 155/255f, 1f);
				animNoneText.color = Color.black;
				break;
				
			case ANIM_SPEED.NORMAL:
				animSlow.Set(true, false);
				animFast.Set(false, false);
				animNone.Set(false, false);
				
				animSlowText.color = Color.black;
				animFastText.color = new UnityEngine.Color(146/255f, 155/255f, 1f);
				animNoneText.color = new UnityEngine.Color(146/255f, 155/255f, 1f);
				break;
				
			case ANIM_SPEED.FAST:
				animSlow.Set(false, false);
				animFast.Set(true, false);
				animNone.Set(false, false);
				
				animSlowText.color = new UnityEngine.Color(146/255f, 155/255f, 1f);
				animFastText.color = Color.black;
				animNoneText.color = new UnityEngine.Color(146/255f, 155/255f, 1f);
				break;
			}


				// Cumulative
				if (SolitairePrefs.scoringMode == SCORING.STANDARD)
				{
					// Standard scoring clears both Vegas toggles and shows the cumulative Off
					// label, but leaves SolitairePrefs.vegasCumulative untouched.
					vegasToggle.Set(false, false);
					vegasCumulative.Set(false, false);
					cumulativeOn.gameObject.SetActive(false);
					cumulativeOff.gameObject.SetActive(true);

				}
				else// Vegas
				{


					vegasToggle.Set(true, false);



					// Cumulative
					if (SolitairePrefs.vegasCumulative)
					{
						vegasCumulative.Set(true, false);
					}
					else
					{
						vegasCumulative.Set(false, false);
					}

					if (SolitairePrefs.vegasCumulative)
					{
						cumulativeOn.gameObject.SetActive(true);
						cumulativeOff.gameObject.SetActive(false);
					}
					else
					{
						cumulativeOn.gameObject.SetActive(false);
						cumulativeOff.gameObject.SetActive(true);
					}
					
				}

				

				// Scoring

				if (SolitairePrefs.showScores)
				{
					scoringOn.gameObject.SetActive(true);
					scoringOff.gameObject.SetActive(false);
				}
				else
				{
					scoringOn.gameObject.SetActive(false);
					scoringOff.gameObject.SetActive(true);
				}

				// Music on / off

				if (SolitairePrefs.playMusic)
				{
					musicOn.gameObject.SetActive(true);
					musicOff.gameObject.SetActive(false);
				}
				else
				{
					musicOn.gameObject.SetActive(false);
					musicOff.gameObject.SetActive(true);
				}
				
				// Sounds on/off

				if (SolitairePrefs.playSounds)
				{
					soundsOn.gameObject.SetActive(true);
					soundsOff.gameObject.SetActive(false);
				}
				else
				{
					soundsOn.gameObject.SetActive(false);
					soundsOff.gameObject.SetActive(true);
				}

			// Vegas on/off
			if (vegasToggle.isOn)
			{
				// Reads vegasToggle as set just above, so these labels follow scoringMode.
				vegasOn.gameObject.SetActive(true);
				vegasOff.gameObject.SetActive(false);
			}
			else
			{
				vegasOn.gameObject.SetActive(false);
				vegasOff.gameObject.SetActive(true);
			}
			
			// The key is "TEXT_LANG_" followed by the language preference's string form, looked up
			// in the dictionary.
			string langKey = "TEXT_LANG_" + SolitairePrefs.language;
			languageText.text = GameDictionary.instance.getKey(langKey);

			

				// Google Play
				gameCenterText.text = GameDictionary.instance.getKey("TEXT_PREFS_GOOGLE");
				// The games-service row always gets the Google label and sprite and is always
				// shown. The achievements button appears only when Social.localUser is
				// authenticated.
				gameCenterIcon.sprite = spriteGoogle;
				gameCenter.SetActive(true);

				if (Social.localUser.authenticated)
					gameCenterAchievement.SetActive(true);
				else gameCenterAchievement.SetActive(false);
			
			// Share
			
			if (!UserState.hasConnectedToFacebook)
				shareImage.SetActive(true);
			else shareImage.SetActive(false);
			
			// The share label reads "+" then the connect bonus, so a bonus of 500 shows as "+500".
			shareText.text = "+" + CoinRewardsConfig.facebookConnectBonus;
			
			// The Facebook button appears only when all four conditions hold: a connect component
			// exists, it is not logged in, the client is connected, and no social account is
			// linked.
			if (MainGame.instance.facebookConnect != null && !MainGame.instance.facebookConnect.isLoggedIn && SolitaireClient.instance.isConnected && !SolitaireClient.instance.isSocialConnected)
				facebookObj.SetActive(true);
			else facebookObj.SetActive(false);
			
			// Cleared last. From here on, handlers run their confirmations, including after BindUI
			// is re-run from the Facebook callbacks.
			setUp = false;

		}// BindUI

		/////////////////////////
		// Buttons and callbacks
		/////////////////////////
		
		/**
		 * Close button.
		 *
		 */
		public void close()
		{
			// Only hides this object. OnClose is the fuller path that also notifies the board and
			// plays the click.
			gameObject.SetActive(false);
		}// close

		/**
		 * OnClose
		 *
		 */
		public void OnClose()
		{
			// Disabling the close button here makes a second Escape or tap do nothing until open
			// enables it again.
			UITutorialManager.instance.hide();
			MainGame.instance.gameBoard.showSettingsPanel(false);
			closeBtn.interactable = false;
			MainGame.instance.gameData.playClick();
			
			// With no game in progress, closing the settings brings up the new-game panel.
			if (!GameData.instance.isPlaying)
			{
				MainGame.instance.gameBoard.showNewGame(true);
			}
		}// OnClose

		/**
		 * showInfo
		 *
		 */
		public void showInfo()
		{

			leaderboard.SetActive (false);// SUB USE BUTTON- Leaderboard Menu
			MainGame.instance.gameBoard.showSettingsPanel(false);
			MainGame.instance.gameBoard.showInfoPanel(true);
			MainGame.instance.gameData.playClick();


			// Same analytics shape as trackEvent, but the item id uses the OPTIONS_CLICK_ prefix
			// and room and level are fixed at 0.
			Dictionary<string,object> parameters = new Dictionary<string, object>();
			parameters ["item_id"] = "OPTIONS_CLICK_rules";
			parameters ["room_id"] = 0;
			parameters ["level_cd"] = 0;
			SolitaireClient.instance.TrackEvent ("APP_ITEM_CLICKED", parameters);
		      

		}// showInfo
		
		/**
		 * 1 Cards on.
		 *
		 */
		public void On1Cards()
		{
			
			if (doingChange)
				return;
			
			// doingChange is raised here because ConfirmChange1Card does not set it itself.
			// Callers of that dialog must set it, or the handlers stay open to re-entry while it
			// shows.
			if(!setUp)
				doingChange = true;
			
			// Keeps the pair exclusive: draw 3 is silently set to the opposite of draw 1.
			draw3Cards.Set(!draw1Cards.isOn, false);
			
			// The colours are painted for draw 1 selected, whatever draw1Cards.isOn now holds.
			draw1CardsText.color = Color.black;
			draw3CardsText.color = new UnityEngine.Color(146/255f, 155/255f, 1f);

			// The preference is written only when draw 1 ended up on. Otherwise it waits for the
			// dialog, whose cancel path sets it.
			if (draw1Cards.isOn)
				SolitairePrefs.cardsTurned = 1;

			// The waste pile is redrawn with the new draw count before the player confirms.
			MainGame.instance.gameBoard.updateWasteCard();
			
			trackEvent("draw", draw3Cards.isOn?"3":"1");

			if (!setUp)
			{
				// Mirrors On3Cards. The prompt shown matches the draw count now in effect, and its
				// cancel path reverts to the other one.
				if (draw1Cards.isOn) // This occurs when clicking draw1 radio button
					ConfirmChange1Card();
				else ConfirmChange3Card(); // This occurs when clicking draw3 radio button
			}

		}// On1Cards

		
		/**
		 * Confirm 1 card change.
		 */
		public void ConfirmChange1Card()
		{
			// Yes retires the running game, starts a new one and hides the panel. No restores draw
			// 3 as the stored and displayed choice.
			closeBtn.interactable = false;
			MainGame.instance.gameBoard.showYesNo(
			()=>{
			
			MainGame.instance.retire();
			MainGame.instance.newGame(string.Empty, false, string.Empty, false, -1, -1);
			close();
				closeBtn.interactable = true;
				doingChange = false;
			}, 
			()=>{

			// Reverting flips draw 1 first, then sets draw 3 opposite to draw 1's new value. For
			// example, draw 1 on becomes off and draw 3 becomes on. The preference is then forced
			// to 3.
			draw1Cards.Set(!draw1Cards.isOn, false);
			draw3Cards.Set(!draw1Cards.isOn, false);
			
			draw1CardsText.color = new UnityEngine.Color(146/255f, 155/255f, 1f);
			draw3CardsText.color = Color.black;

			SolitairePrefs.cardsTurned = 3;
	        closeBtn.interactable = true;
			doingChange = false;
			});
		}// ConfirmChange1Card
		
		/**
		 * 3 Cards on.
		 *
		 */
		public void On3Cards()
		{
			
			if (doingChange)
				return;
			
		// Same guard and flag as On1Cards, so only one draw-count dialog can be open at a time.
		if(!setUp)
			doingChange = true;
			
			// Mirror of On1Cards: draw 1 is silently set opposite to draw 3.
			draw1Cards.Set(!draw3Cards.isOn, false);
			
			draw1CardsText.color = new UnityEngine.Color(146/255f, 155/255f, 1f);
			draw3CardsText.color = Color.black;

			// The preference changes only when draw 3 ended up on.
			if (draw3Cards.isOn)
				SolitairePrefs.cardsTurned = 3;

			MainGame.instance.gameBoard.updateWasteCard();
			
			trackEvent("draw", draw3Cards.isOn?"3":"1");

			if (!setUp)
			{
				if (draw3Cards.isOn)
					ConfirmChange3Card();
				else ConfirmChange1Card();
			}

		}// On3Cards
		
		/**
		 * Confirm 3 card change.
		 */
		public void ConfirmChange3Card()
		{
			// Unlike ConfirmChange1Card, this dialog raises doingChange itself.
			doingChange = true;
			closeBtn.interactable = false;
			MainGame.instance.gameBoard.showYesNo(
				()=>{
				
				MainGame.instance.retire();
				MainGame.instance.newGame(string.Empty, false, string.Empty, false, -1, -1);
				close();
				closeBtn.interactable = true;
				doingChange = false;
			}, 
				()=>{

				// Mirrors ConfirmChange1Card's cancel with the roles swapped. Draw 3 flips, draw 1
				// is set opposite to it, and the preference is forced to 1.
				draw3Cards.Set(!draw3Cards.isOn, false);
				draw1Cards.Set(!draw3Cards.isOn, false);
				
				draw1CardsText.color = Color.black;
				draw3CardsText.color = new UnityEngine.Color(146/255f, 155/255f, 1f);

				SolitairePrefs.cardsTurned = 1;
                closeBtn.interactable = true;
				doingChange = false;
			});
		}// ConfirmChange3Card
		
		/**
		 * Left hand
		 *
		 */
		public void OnLeftHand()
		{
			// Handedness needs no confirmation. The pair is kept exclusive without callbacks, and
			// the change takes effect at once.
			rightHand.Set (!leftHand.isOn, false);
				
			leftHandText.color = Color.black;
			rightHandText.color = new UnityEngine.Color(146/255f, 155/255f, 1f);
			
			// Stored from rightHand after the sync, so both hand handlers save the same meaning:
			// true means right-handed.
			SolitairePrefs.isRightHand = rightHand.isOn;

			trackEvent("hand", rightHand.isOn?"right":"left");

		}// OnLeftHand
		
		/**
		 * Right hand
		 *
		 */
		public void OnRightHand()
		{

			leftHand.Set (!rightHand.isOn, false);
				
			leftHandText.color = new UnityEngine.Color(146/255f, 155/255f, 1f);
			rightHandText.color = Color.black;
			
			SolitairePrefs.isRightHand = rightHand.isOn;
			
			trackEvent("hand", rightHand.isOn?"right":"left");

		}// OnRightHand
		
		/**
		 * Slow animation speed.
		 *
		 */
		public void OnSlow()
		{
			
			// The three speed toggles act as a radio group. Checking one clears the other two,
			// recolours the labels and saves the speed.
			if (animSlow.isOn)
			{
				
				animFast.Set(false, false);
				animNone.Set(false, false);
				
				animSlowText.color = Color.black;
				animFastText.color = new UnityEngine.Color(146/255f, 155/255f, 1f);
				animNoneText.color = new UnityEngine.Color(146/255f, 155/255f, 1f);

				SolitairePrefs.animationSpeed = ANIM_SPEED.NORMAL;
			}
			else if (!animFast.isOn && !animNone.isOn)
			{
				// The fallback toggle's speed is saved with it.
				animFast.Set(true, false);
				SolitairePrefs.animationSpeed = ANIM_SPEED.FAST;
			}

			// The event value comes from the toggle states after the changes. None outranks fast,
			// and fast outranks slow.
			trackEvent("animations", animNone.isOn?"none":(animFast.isOn?"fast":"slow"));

		}// OnSlow
		
		/**
		 * Fast animation speed
		 *
		 */
		public void OnFast()
		{
			
			// If fast is unchecked with nothing else selected, the group falls back to slow, saved
			// as NORMAL.
			if (animFast.isOn)
			{

				animSlow.Set(false, false);
				animNone.Set(false, false);
				
				animSlowText.color = new UnityEngine.Color(146/255f, 155/255f, 1f);
				animFastText.color = Color.black;
				animNoneText.color = new UnityEngine.Color(146/255f, 155/255f, 1f);

				SolitairePrefs.animationSpeed = ANIM_SPEED.FAST;
			}
			else if (!animSlow.isOn && !animNone.isOn)
			{

				animSlow.Set(true, false);
				SolitairePrefs.animationSpeed = ANIM_SPEED.NORMAL;
			}

			
			trackEvent("animations", animNone.isOn?"none":(animFast.isOn?"fast":"slow"));

		}// OnFast
		
		/**
		 * No animations.
		 *
		 */
		public void OnNone()
		{
			
			// As in OnFast, unchecking "none" with no other toggle on falls back to slow/NORMAL.
			if (animNone.isOn)
			{
				animSlow.Set(false, false);
				animFast.Set(false, false);
				
				animSlowText.color = new UnityEngine.Color(146/255f, 155/255f, 1f);
				animFastText.color = new UnityEngine.Color(146/255f, 155/255f, 1f);
				animNoneText.color = Color.black;
				
				SolitairePrefs.animationSpeed = ANIM_SPEED.OFF;
			}
			else if (!animSlow.isOn && !animFast.isOn)
			{
				animSlow.Set(true, false);
				SolitairePrefs.animationSpeed = ANIM_SPEED.NORMAL;
			}
			
			trackEvent("animations", animNone.isOn?"none":(animFast.isOn?"fast":"slow"));

		}// OnNone
		
		/**
		 * Turn on/off scoring
		 *
		 */
		public void OnScoreMoves()
		{

			// Scores take effect immediately with no confirmation, and the board is asked to
			// refresh its score and moves display.
			SolitairePrefs.showScores = scoreMoves.isOn;
			
			if (SolitairePrefs.showScores)
			{
				scoringOn.gameObject.SetActive(true);
				scoringOff.gameObject.SetActive(false);
			}
			else
			{
				scoringOn.gameObject.SetActive(false);
				scoringOff.gameObject.SetActive(true);
			}

			MainGame.instance.gameBoard.showScoresMoves();
			
			trackEvent("score-moves", SolitairePrefs.showScores?"on":"off");

		}// OnScoreMoves
		
		/**
		 * Turn  sounds on/off
		 *
		 */
		public void OnSounds()
		{
			// Saves the preference and swaps the labels; no audio call is made here.
			SolitairePrefs.playSounds = soundsOnOff.isOn;
			
			if (SolitairePrefs.playSounds)
			{
				soundsOn.gameObject.SetActive(true);
				soundsOff.gameObject.SetActive(false);
			}
			else
			{
				soundsOn.gameObject.SetActive(false);
				soundsOff.gameObject.SetActive(true);
			}

			trackEvent("sound", SolitairePrefs.playSounds?"on":"off");

		}// OnSounds
	
		/**
		 * Turn Vegas cumulative scoring on/off
		 *
		 */
		public void OnVegasCumulative()
		{
			// Ignored while any confirmation dialog is pending.
			if (doingChange) return;

				// The preference is saved before confirmation. The cancel path in
				// ConfirmChangeVegasCumulative writes the restored value back.
				SolitairePrefs.vegasCumulative = vegasCumulative.isOn;

			// Captured on every change, in both directions, so that cancel can always put the
			// game's score back.
			scoreBeforeCumulative = GameData.instance.score;
			if (SolitairePrefs.vegasCumulative)
			{
				// Turning cumulative on loads the stored cumulative Vegas score into the current
				// game before the player confirms; cancel puts the game's own score back.
				GameData.instance.score = SolitaireStats.vegasCumulativeScore;
				cumulativeOn.gameObject.SetActive(true);
				cumulativeOff.gameObject.SetActive(false);
			}
			else
			{
					cumulativeOn.gameObject.SetActive(false);
					cumulativeOff.gameObject.SetActive(true);
			}

			trackEvent("vegas-cumulative", SolitairePrefs.vegasCumulative?"on":"off");

			// Outside of binding, every change asks for confirmation through
			// ConfirmChangeVegasCumulative.
			if (!setUp)
				ConfirmChangeVegasCumulative();
			
		}// OnVegasCumulative
		
		/**
		 * Confirm change of Vegas cumulative scoring
		 */
		public void ConfirmChangeVegasCumulative()
		{
			// Yes switches scoring to Vegas, whichever way cumulative was toggled, then retires
			// the game, starts a new one and hides the panel. No restores the toggle, labels,
			// preference and score.
			doingChange = true;
			closeBtn.interactable = false;
			MainGame.instance.gameBoard.showYesNo(
				()=>{
				
                    SolitairePrefs.scoringMode = SCORING.VEGAS;

				MainGame.instance.retire();
				MainGame.instance.newGame(string.Empty, false, string.Empty, false, -1, -1);
				
				close();

				doingChange = false;
					closeBtn.interactable = true;
			}, 
				()=>{

					// Cancel flips the toggle back, with no callback, and saves the restored
					// value, its labels and the game's score.
					vegasCumulative.Set(!vegasCumulative.isOn, false);
					SolitairePrefs.vegasCumulative = vegasCumulative.isOn;
					cumulativeOn.gameObject.SetActive(vegasCumulative.isOn);
					cumulativeOff.gameObject.SetActive(!vegasCumulative.isOn);
					// The score captured in OnVegasCumulative is put back, undoing the cumulative
					// score loaded there.
					GameData.instance.score = scoreBeforeCumulative;

				doingChange = false;
				closeBtn.interactable = true;
			});
		}// ConfirmChangeVegasCumulative
		
		/**
		 * Turn music on/off
		 *
		 */
		public void OnMusic()
		{

			// Saves the preference and starts or stops playback right away.
			SolitairePrefs.playMusic = musicOnOff.isOn;
			
			if (SolitairePrefs.playMusic)
			{
				MainGame.instance.playMusic();
				musicOn.gameObject.SetActive(true);
				musicOff.gameObject.SetActive(false);
			}
			else
			{
				MainGame.instance.stopMusic();
				musicOn.gameObject.SetActive(false);
				musicOff.gameObject.SetActive(true);
			}
			
			trackEvent("music", SolitairePrefs.playMusic?"on":"off");

		}// OnMusic
		
		/**
		 * Turn Vegas scoring on or off
		 *
		 */
		public void OnVegaScoring()
		{
			
			if (doingChange)
				return;

			// scoringMode is saved before the confirmation. The cancel path inverts it again.
			if (vegasToggle.isOn)
			{

				SolitairePrefs.scoringMode = SCORING.VEGAS;
				vegasOn.gameObject.SetActive(true);
				vegasOff.gameObject.SetActive(false);
			}
			else
			{
				SolitairePrefs.scoringMode = SCORING.STANDARD;
				vegasOn.gameObject.SetActive(false);
				vegasOff.gameObject.SetActive(true);
			}
			
			// Here the dialog is requested before the analytics event; the other handlers track
			// first.
			if (!setUp)
				ConfirmChangeVegas();

			trackEvent("vegas-mode", vegasToggle.isOn?"on":"off");

		}// OnVegaScoring
		
		/**
		 * Confirm change of Vegas scoring
		 */
		public void ConfirmChangeVegas()
		{
			// Yes retires the current game, starts a new one and closes the panel. No inverts
			// scoringMode and the toggle.
			doingChange = true;
			closeBtn.interactable = false;
			MainGame.instance.gameBoard.showYesNo(
				()=>{
				
				MainGame.instance.retire();
				MainGame.instance.newGame(string.Empty, false, string.Empty, false, -1, -1);
				
				close();

				doingChange = false;
				closeBtn.interactable = true;
			}, 
				()=>{
				
                closeBtn.interactable = true;

				// Cancel inverts whatever scoringMode now holds rather than restoring a saved
				// copy. For example, turning the toggle on stores VEGAS, and cancelling then
				// stores STANDARD.
				if (SolitairePrefs.scoringMode == SCORING.VEGAS)
				{
					
						SolitairePrefs.scoringMode = SCORING.STANDARD;
					vegasOn.gameObject.SetActive(false);
					vegasOff.gameObject.SetActive(true);
				}
				else
				{
					SolitairePrefs.scoringMode = SCORING.VEGAS;
					vegasOn.gameObject.SetActive(true);
					vegasOff.gameObject.SetActive(false);
				}

				// Flipped silently so the toggle matches the restored mode without calling
				// OnVegaScoring again.
				vegasToggle.Set (!vegasToggle.isOn, false);
				doingChange = false;
			});
		}// ConfirmChangeVegas
		
		/**
		 * OnLanguage
		 *
		 */
		public void onLanguage()
		{
			// Hides this panel before the board shows the language panel.
			close();
			MainGame.instance.gameBoard.showLanguagePanel(true);
			
			Dictionary<string,object> parameters = new Dictionary<string, object>();
			parameters ["item_id"] = "OPTIONS_CLICK_language";
			parameters ["room_id"] = 0;
			parameters ["level_cd"] = 0;
			SolitaireClient.instance.TrackEvent ("APP_ITEM_CLICKED", parameters);
			
		}// OnLanguage

		/**
		 * OnNormalScoring
		 *
		 */
		public void OnNormalScoring()
		{
		}// OnNormalScoring

		/**
		 * Track an event
		 *
		 */
		private void trackEvent(string selection, string value)
		{
			// The item id is "OPTIONS_SELECT_", the selection, "_", then the value. For example,
			// ("draw", "3") gives "OPTIONS_SELECT_draw_3".
			Dictionary<string,object> parameters = new Dictionary<string, object>();
			parameters ["item_id"] = "OPTIONS_SELECT_" + selection + "_" + value;
			parameters ["room_id"] = 0;
			parameters ["level_cd"] = 0;
			SolitaireClient.instance.TrackEvent ("APP_ITEM_CLICKED", parameters);
		}// trackEvent
		
		/**
		 * On Game center
		 *
		 */
		public void OnGameCenter()
		{
			// The dictionary is filled around the sign-in branch. The event is sent after that
			// branch whatever its outcome.
			Dictionary<string,object> parameters = new Dictionary<string, object>();
			MainGame.instance.gameData.playClick();
			
				Debug.Log("Show Google Play");
			parameters ["item_id"] = "OPTIONS_CLICK_google-play";

		
			// Works as a switch. When signed in, it signs out of Play Games and hides
			// achievements. Otherwise it starts authentication, and the achievements button
			// appears only if the callback reports success. That may happen after the event below
			// has been sent.
			if (Social.localUser.authenticated)
			{
				GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
				gameCenterAchievement.SetActive(false);
			}
			else
			{
				Social.localUser.Authenticate (success => {
					Debug.Log("Social.localUser.Authenticate: " + success);
					if (success)
						gameCenterAchievement.SetActive(true);
				});
				
			}
				
			parameters ["room_id"] = 0;
			parameters ["level_cd"] = 0;
			SolitaireClient.instance.TrackEvent ("APP_ITEM_CLICKED", parameters);
		}// OnGameCenter
		
		/**
		 * On Game center leaderboard
		 *
		 */
		public void OnGameCenterLeaderboard()
		{
			Dictionary<string,object> parameters = new Dictionary<string, object>();
			MainGame.instance.gameData.playClick();
			
				Debug.Log("Show Google Play Leaderboards");
			parameters ["item_id"] = "OPTIONS_CLICK_LEADERBOARD";

				// The leaderboard opens only for a signed-in user. Otherwise only a warning is
				// logged, and the click is tracked either way.
				if (Social.localUser.authenticated)
			{
				Social.ShowLeaderboardUI();
			}
			else
			{
				Debug.LogWarning ("Player is not signed in!");
			}
				
			parameters ["room_id"] = 0;
			parameters ["level_cd"] = 0;
			SolitaireClient.instance.TrackEvent ("APP_ITEM_CLICKED", parameters);
		}// OnGameCenterLeaderboard
		
		/**
		 * On Game center achievements
		 *
		 */
		public void OnGameCenterAchievements()
		{
			Dictionary<string,object> parameters = new Dictionary<string, object>();
			MainGame.instance.gameData.playClick();
			
				Debug.Log("Show Google Play Achivements");
			parameters ["item_id"] = "OPTIONS_CLICK_ACHIVEMENTS";

				// Same gate as the leaderboard: signed out gives only a warning, and the click is
				// still tracked.
				if (Social.localUser.authenticated)
			{
				Social.ShowAchievementsUI();
			}
			else
			{
				Debug.LogWarning ("Player is not signed in!");
			}

				
			parameters ["room_id"] = 0;
			parameters ["level_cd"] = 0;
			SolitaireClient.instance.TrackEvent ("APP_ITEM_CLICKED", parameters);
		}// OnGameCenterAchievements
		
		/**
		 * OnReset
		 *
		 */
		public void OnReset()
		{
			Debug.Log("OnReset");
			gs.GS.Debug(gs.debug.DebugFlags.NVM_RESET, null);
		}// OnReset
		
		/**
		 * OnFacebook
		 *
		 */
		public void OnFacebook()
		{
			MainGame.instance.gameData.playClick();
			
			Debug.Log("OnFacebook");
			// When there is no connect component, the click sound is the only effect.
			if (MainGame.instance.facebookConnect != null)
			{

				Dictionary<string,object> parameters = new Dictionary<string, object>();
				// SOCIAL_CLICK uses its own parameters: the current UTC time in epoch seconds, the
				// games-played count as round_id, and a fixed social_ref.
				parameters["event_unix_tm"] = DataUtils.ToEpochSeconds(System.DateTime.UtcNow);
				parameters["round_id"] = UserState.gamesPlayed;
				parameters["social_ref"] = "ConnectToFacebookSettings";
				SolitaireClient.instance.TrackEvent ("SOCIAL_CLICK", parameters);

				
				// Both callbacks re-run BindUI, so the Facebook button, share badge and FBID label
				// refresh. The second callback also hides MainGame's ad shield.
				MainGame.instance.facebookConnect.Login(() => {

					BindUI();

				}, () => {

					MainGame.instance.adShield.SetActive(false);
					BindUI();

				});
			}// if
		}// OnFacebook
		
		
		/*
		 * Restore previous purchases for the user.
		 */
		public void OnRestorePurchases()
		{
			// The shield stays up until RestorePurchaseResponse hides it.
			adShield.SetActive(true);
			GameGlobal.purchaseManager.RestorePurchases(RestorePurchaseResponse);
		}// OnRestorePurchases

		private void RestorePurchaseResponse(bool xSuccess)
		{
			// The shield is hidden before the result is checked. The dialog then gets the
			// localization keys for either the restore-success text or the generic store-error
			// text.
			adShield.SetActive(false);

			string title, body;

			if(xSuccess)
			{
				title = "TEXT_RESTORE_SUCCESS_TITLE";
				body = "TEXT_RESTORE_SUCCESS_BODY";
			}
			else
			{
				title = "TEXT_STORE_ERROR_TITLE";
				body = "TEXT_STORE_ERROR_BODY";
			}
			errorDialog.Set(title, body);
		}// RestorePurchaseResponse

	}// class UISettings
}// namespace com.velvovik.solitaire.ui
