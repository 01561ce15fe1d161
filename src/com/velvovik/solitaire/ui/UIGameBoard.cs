/*
 * Lays out and runs the solitaire table's interface. It sets up the tableau, foundation, waste and
 * deck piles, places them for phone or landscape screens and for left- or right-hand play, and
 * opens and closes the game's panels. Start hides the panels, gives each pile space an alpha of 0
 * and calls updatePositions; fadeInPiles then fades those spaces in and reports to MainGame, and
 * fadeInCards reveals the cards one by one before hints are requested. Drag and click handling
 * pick a destination pile by trying foundations before tableau piles. CRM events found by
 * checkTrigger are shown as popups over a shield image, with the popup, event and trigger kept in
 * fields so button and failure handlers can close them and move on.
 */
namespace com.velvovik.solitaire.ui
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;

	using data;
	using data.state;
	using gs;
	using gs.popup;

	/// <summary>
	/// Scene component holding every pile, layout anchor and panel; Start and the layout methods
	/// use these references directly, so each must be assigned in the scene.
	/// </summary>
	public class UIGameBoard : MonoBehaviour
	{
		public Image background;
		public GameObject gameBoard;
		public GameObject animationLayer;
		public GameObject winAnimationLayer;
		public UIDeck uiDeck;
		public Image sticker;

		public UICardCollection wasteCards;

		/// <summary>
		/// Tableau piles. bindUI walks the first seven, and updateCardSide reads the landscape
		/// tableau anchor arrays with the same index, so those arrays need at least as many
		/// entries.
		/// </summary>
		public UICardCollection[] tableauCards;
		/// <summary>
		/// Foundation piles. bindUI walks the first four, and the left and right foundation anchor
		/// arrays are read in step with this array.
		/// </summary>
		public UICardCollection[] foundationCards;

		public UINewGame newGamePanel;
		public UISettings settingsPanel;
		public UIProfilePanel profilePanel;
		public UILanguagesPanel languagesPanel;
		public UIBottomPanel bottomPanel;
		public UIWinningPanel winningPanel;
		public UIInfoPanel infoPanel;
        	public UIStatsPanel statsPanel;
		public UICoinStorePanel coinStorePanel;
		public UIDailyChallenge dailyChallengePanel;
		public UIQuitGame quitGamePanel;
		public UIThemeSelect themePanel;
		public UIAllThemeSelectPanel allThemesPanel;
		public UIRateUs rateUsPanel;
		public UIRemoveAds removeAdsPanel;
		public UIThemeChallenge themeChallengePanel;
		public UIGotchaPanel gotchaPanel;
		public UIToolTip toolTip;
		public UIYesNo yesNoPanel;
		public UIQuitApp quitAppPanel;
		public UIUseTheme useThemePanel;
		public UICoinGain coinPanel;

		public GameObject cardLayer;
		public GameObject cardLayerShield;

		/// <summary>
		/// Phone-layout anchors whose positions updateCardSide and updateWasteCard copy onto the
		/// deck, waste and foundations; the 3Card waste anchors are used whenever the card turn is
		/// not 1.
		/// </summary>
		public GameObject rightDeck;
		public GameObject leftDeck;
		public GameObject leftWaste;
		public GameObject rightWaste;
		public GameObject leftWaste3Card;
		public GameObject rightWaste3Card;
		public GameObject[] leftfoundationCards;
		public GameObject[] rightfoundationCards;
		public GameObject[] baseTableauCards;

		/// <summary>
		/// Landscape anchors. For the deck, foundations and waste only their y and z are used, with
		/// x computed from landscapeOffset, while tableau piles copy the full position.
		/// </summary>
		public GameObject[] landscapeLeftFoundationCards;
		public GameObject[] landscapeLeftTableauCards;
		public GameObject landscapeLeftDeck;
		public GameObject landscapeLeftWasteCards;

		public GameObject[] landscapeRightFoundationCards;
		public GameObject[] landscapeRightTableauCards;
		public GameObject landscapeRightDeck;
		public GameObject landscapeRightWasteCards;
		/// <summary>
		/// Pile-space images for fadeInPiles, filled by Start in this order: foundations, deck
		/// space, deck refresh, tableau.
		/// </summary>
		List<Image> _imgagesToFadeIn;
		/// <summary>
		/// Card objects hidden by fadeInCards and shown again one at a time by fadeInCardStacks.
		/// </summary>
		List<GameObject> _cardsToFadeIn;

		/// <summary>
		/// Set by updatePositions in landscape: screenWidth and screenHeight hold the longer and
		/// shorter screen sides, and landscapeOffset is how far the deck, foundations and waste sit
		/// from a screen edge.
		/// </summary>
		float landscapeOffset;
		float screenWidth;
		float screenHeight;

        /// <summary>
        /// Reports whether any of the listed panels is active; bottomPanel, rateUsPanel,
        /// removeAdsPanel, coinStorePanel, toolTip and yesNoPanel are not checked.
        /// </summary>
        public bool UIShowing(){
			if( newGamePanel.gameObject.activeInHierarchy ||
			    settingsPanel.gameObject.activeInHierarchy ||
			    winningPanel.gameObject.activeInHierarchy ||
			    infoPanel.gameObject.activeInHierarchy ||
			    profilePanel.gameObject.activeInHierarchy ||
			    languagesPanel.gameObject.activeInHierarchy ||
			    statsPanel.gameObject.activeInHierarchy ||
			    dailyChallengePanel.gameObject.activeInHierarchy ||
			    quitGamePanel.gameObject.activeInHierarchy ||
			    themePanel.gameObject.activeInHierarchy ||
			    gotchaPanel.gameObject.activeInHierarchy ||
			    themeChallengePanel.gameObject.activeInHierarchy ||
			    coinPanel.gameObject.activeInHierarchy ||
			    allThemesPanel.gameObject.activeInHierarchy ||
			    useThemePanel.gameObject.activeInHierarchy ||
			    quitAppPanel.gameObject.activeInHierarchy){
				return true;
			}
			return false;
		}

		/// <summary>
		/// Hides the panels, configures every pile and records the pile spaces to fade in; the
		/// spaces start at alpha 0 so that fadeInPiles can bring them up later.
		/// </summary>
		void Start()
		{
			newGamePanel.gameObject.SetActive(false);
			settingsPanel.gameObject.SetActive(false);
			winningPanel.gameObject.SetActive(false);
			infoPanel.gameObject.SetActive(false);
			profilePanel.gameObject.SetActive(false);
			languagesPanel.gameObject.SetActive(false);
			statsPanel.gameObject.SetActive(false);
			dailyChallengePanel.gameObject.SetActive(false);
			quitGamePanel.gameObject.SetActive(false);
			themePanel.gameObject.SetActive(false);
			gotchaPanel.gameObject.SetActive(false);
			themeChallengePanel.gameObject.SetActive(false);
			coinPanel.gameObject.SetActive(false);
			useThemePanel.gameObject.SetActive(false);
			allThemesPanel.gameObject.SetActive(false);
			bottomPanel.gameObject.SetActive(false);

			// Only non-phone devices scale the animation layers by MainGame.UIScale.
			if(!Utils.isPhone){
				animationLayer.transform.localScale = MainGame.UIScale;
				winAnimationLayer.transform.localScale = MainGame.UIScale;
			}

			for(int i = 0; i < tableauCards.Length; i++)
			{
				// Tableau piles stack downward, with a -45 offset on phones and -40 elsewhere.
				if(Utils.isPhone)
					tableauCards[i].init(DISPLAY_DIRECTION.VERTICAL, USE_DIRECTION.DECENDING, -45f, -1, false, false, true);
				else
					tableauCards[i].init(DISPLAY_DIRECTION.VERTICAL, USE_DIRECTION.DECENDING, -40f, -1, false, false, true);

				// set alpha to 0
				Color color = tableauCards[i].pileSpace.color;
				color.a = 0;
				tableauCards[i].pileSpace.color = color;
			}

			// set alpha to 0
			Color alpha = uiDeck.pileSpace.color;
			alpha.a = 0;
			uiDeck.pileSpace.color = alpha;
			uiDeck.refresh.color = alpha;

			for(int i = 0; i < foundationCards.Length; i++)
			{
				foundationCards[i].init(DISPLAY_DIRECTION.VERTICAL, USE_DIRECTION.ASSENDING, 0, 1, true, false, false);
				// set alpha to 0
				Color color = foundationCards[i].pileSpace.color;
				color.a = 0;
				foundationCards[i].pileSpace.color = color;
			}

			// The waste starts horizontal with a 35 offset; on non-phone devices updatePositions
			// switches it to vertical with -35.
			wasteCards.init(DISPLAY_DIRECTION.HORIZONTAL, USE_DIRECTION.NONE, 35f, 1, false, true, false);

			updatePositions();

			_imgagesToFadeIn = new List<Image>();
			for(int i = 0; i < foundationCards.Length; i++)
			{
				_imgagesToFadeIn.Add(foundationCards[i].pileSpace);
			}
			_imgagesToFadeIn.Add(uiDeck.pileSpace);
			_imgagesToFadeIn.Add(uiDeck.refresh);
			for(int i = 0; i < tableauCards.Length; i++)
			{
				_imgagesToFadeIn.Add(tableauCards[i].pileSpace);
			}
		}

		/// <summary>
		/// Reads the screen size. On non-phone devices only, it also works out the landscape offset
		/// and moves the piles; on phones it just refreshes screenWidth and screenHeight.
		/// </summary>
		public void updatePositions()
		{
			MainGame.instance.dumpOrientation();

			screenHeight = Screen.height;
			screenWidth = Screen.width;

			if(!Utils.isPhone)
			{
				Debug.Log ("updatePositions");
				Debug.Log ("scale Factor: "+MainGame.instance.mainCanvas.scaleFactor);
				// Swaps the sides when the screen reports portrait, so in the landscape layout
				// screenWidth is always the longer side.
				if(screenWidth < screenHeight)
				{
					screenHeight = Screen.width;
					screenWidth = Screen.height;
				}

				// Scale factor against a 640-unit reference height; on a 1280-high screen heightScale
				// is 2 and landscapeOffset becomes 140, truncated to a whole pixel.
				float heightScale = screenHeight/640;
				landscapeOffset = (int)(70*heightScale);
				Debug.Log("Width: "+screenWidth+", "+screenHeight);
				Debug.Log ("landscapeOffset: "+landscapeOffset);

				// landscapeOffset and screenWidth must be set before this call, because
				// updateCardSide and updateWasteCard place the piles from them.
				updateCardSide();

				wasteCards.direction = DISPLAY_DIRECTION.VERTICAL;
				wasteCards.displayOffset = -35f;

				wasteCards.bindUI(false);
			}
		}

		/// <summary>
		/// Coroutine that raises each pile space's alpha by 0.04 per frame in a staggered wave. The
		/// inner loop stops at the first image still under 0.1, so each image begins only once the
		/// one before it reaches 0.12. Traced: frame 1 gives the first image 0.04, frame 2 gives
		/// 0.08, and frame 3 gives 0.12 plus 0.04 on the second image, so each image starts two
		/// frames after the previous one.
		/// </summary>
		public System.Collections.IEnumerator fadeInPiles()
		{
			// Ends once the last entry, the last tableau space, reaches full alpha; it starts last
			// and so finishes last. Needs the list filled by Start, since on an empty list this
			// index is out of range.
			while(_imgagesToFadeIn[_imgagesToFadeIn.Count - 1].color.a < 1)
			{
				for(int i = 0; i < _imgagesToFadeIn.Count; i++)
				{
					Color color = _imgagesToFadeIn[i].color;
					if(color.a < 1)
					{
						color.a += 0.04f;
						_imgagesToFadeIn[i].color = color;

						if(color.a < 0.1f)
							break;
					}
				}
				yield return null;
			}

			// Empties the list and shows the bottom panel before MainGame is told the board is
			// visible.
			_imgagesToFadeIn.Clear();

			bottomPanel.gameObject.SetActive(true);
			MainGame.instance.gameBoardShown();
		}

		/// <summary>
		/// Hides every card object in the foundations, waste, deck and tableau, queuing them in
		/// that order, then starts fadeInCardStacks to show them again.
		/// </summary>
		public void fadeInCards()
		{
			_cardsToFadeIn = new List<GameObject>();

			foreach(UICardCollection holder in foundationCards)
			{
				foreach (Transform child in holder.transform)
				{
					_cardsToFadeIn.Add(child.gameObject);
					child.gameObject.SetActive(false);
				}
			}

			foreach (Transform child in wasteCards.transform)
			{
				_cardsToFadeIn.Add(child.gameObject);
				child.gameObject.SetActive(false);
			}

			// The deck card is queued only when it is currently active, so an inactive deck card
			// stays hidden afterwards.
			if(uiDeck.deckCard.IsActive()){
				_cardsToFadeIn.Add(uiDeck.deckCard.gameObject);
				uiDeck.deckCard.gameObject.SetActive(false);
			}

			foreach(UICardCollection holder in tableauCards)
			{
				foreach (Transform child in holder.transform)
				{
					_cardsToFadeIn.Add(child.gameObject);
					child.gameObject.SetActive(false);
				}
			}

			StartCoroutine(fadeInCardStacks());
		}

		/// <summary>
		/// Shows queued cards from the front of the list, one every 0.025 s, so 40 cards take about
		/// one second. Afterwards the game data is told the cards are shown and hints are
		/// requested.
		/// </summary>
		System.Collections.IEnumerator fadeInCardStacks()
		{
			while(_cardsToFadeIn.Count > 0)
			{
				_cardsToFadeIn[0].SetActive(true);
				_cardsToFadeIn.RemoveAt(0);
				yield return new WaitForSeconds(0.025f);
			}

			_cardsToFadeIn.Clear();
			MainGame.instance.gameData.cardsShown();
			MainGame.instance.getHints();
		}

		/// <summary>
		/// Empties every tableau and foundation pile and the waste; the deck is not touched here.
		/// </summary>
		public void clear()
		{
			for(int i = 0; i < tableauCards.Length; i++)
			{
				tableauCards[i].clear();
			}

			for(int i = 0; i < foundationCards.Length; i++)
			{
				foundationCards[i].clear();
			}

			wasteCards.clear();
		}

		public void updateScore()
		{
			bottomPanel.updateScore();
		}

		public void animateScore(int points)
		{
			bottomPanel.animateScore(points);
		}

		public void updateMoves()
		{
			bottomPanel.updateMoves();
		}

		public void updateTime()
		{
			bottomPanel.updateTime();
		}

		/// <summary>
		/// Applies the current theme's background and rebinds all piles, then refreshes score,
		/// moves, time and the new/retire button text. The deck is rebound only when cards is true.
		/// </summary>
		public void bindUI(bool cards = false)
		{
			if(Utils.isPhone){
				// Phones use the portrait background at 640x1138 canvas units; other devices use
				// the landscape one at 1138x640.
				background.sprite = ThemeLoader.instance.curTheme.getBackground(ThemeState.background);
				background.rectTransform.sizeDelta = new Vector3(640, 1138);
			}else{
				background.sprite = ThemeLoader.instance.curTheme.getBackgroundLandscape(ThemeState.background);
				background.rectTransform.sizeDelta = new Vector3(1138, 640);
			}

			if(ThemeLoader.instance.curTheme.backgroundAnchorTop){
				background.rectTransform.pivot = new Vector2(0.5f, 1f);
				background.rectTransform.anchoredPosition = new Vector3(0, 0, 0);
			}else{
				// Bottom anchoring moves the background down by the screen height in canvas units:
				// a 1136-pixel-high screen with scaleFactor 2 gives y = -568.
				background.rectTransform.pivot = new Vector2(0.5f, 0f);
				background.rectTransform.anchoredPosition = new Vector3(0, -Screen.height/MainGame.instance.mainCanvas.scaleFactor,0);
			}

			animationLayer.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0f);
			animationLayer.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 0, 0);

			for(int i = 0; i < 7; ++i)
			{
				tableauCards[i].bindUI(cards);
			}

			wasteCards.bindUI(cards);

			for(int i = 0; i < 4; i++)
			{
				foundationCards[i].bindUI(cards);
			}

			if(cards)
			{
				uiDeck.bindUI();
			}

			updateScore();
			updateMoves();
			updateTime();

			// && binds tighter than ||, so the button reads retire when a Vegas game is being
			// played, or when a challenge game is active or being played; otherwise it reads new.
			if(GameData.instance.currentGameType == SCORING.VEGAS && GameData.instance.isPlaying
			   || GameData.instance.isChallengeGame && (GameData.instance.isGameActive || GameData.instance.isPlaying))
			{
				bottomPanel.newText.orignalText = "TEXT_RETIRE";
				bottomPanel.newText.setText();
			}
			else
			{
				bottomPanel.newText.orignalText = "TEXT_NEW";
				bottomPanel.newText.setText();
			}

			showScoresMoves();
		}

		/// <summary>
		/// Returns the first pile whose bounds overlap the dropped card and that accepts it, or
		/// null if none does. The card's bounds are its canvas size times the canvas scaleFactor,
		/// centered on its world position, so size and position share pixel units.
		/// </summary>
		public UICardCollection dragCompleted(UICard uiCard)
		{
			RectTransform rt = uiCard.gameObject.GetComponent<RectTransform>();

			Bounds bounds = new Bounds();
			bounds.size = rt.sizeDelta*MainGame.instance.mainCanvas.scaleFactor;
			bounds.center = rt.transform.position;

			// Only a card with nothing on top of it can go to a foundation. Foundations are tried
			// before tableau piles, each in array order.
			if(!uiCard.hasChildren())
			{
				for(int i = 0; i < foundationCards.Length; i++)
				{
					if(foundationCards[i].GetMaxBounds().Intersects(bounds))
					{
						if(foundationCards[i].canAdd(uiCard.card))
						{
							return foundationCards[i];
						}
					}
				}
			}

			for(int i = 0; i < tableauCards.Length; i++)
			{
				if(tableauCards[i].GetMaxBounds().Intersects(bounds))
				{
					if(tableauCards[i].canAdd(uiCard.card))
					{
						return tableauCards[i];
					}

				}
			}

			return null;
		}

		/// <summary>
		/// Picks a destination for a tapped card without using its position: the first foundation
		/// that accepts a lone card, otherwise the first tableau pile that accepts it, otherwise
		/// null.
		/// </summary>
		public UICardCollection cardClicked(UICard uiCard)
		{
			if(!uiCard.hasChildren())
			{
				for(int i = 0; i < foundationCards.Length; i++)
				{
					if(foundationCards[i].canAdd(uiCard.card))
					{
						return foundationCards[i];
					}
				}
			}

			// A card in the waste may move to the tableau only when it has no children; a card
			// anywhere else is tried together with its children.
			if((uiCard.isInWaste() && !uiCard.hasChildren()) || !uiCard.isInWaste())
			{
				for(int i = 0; i < tableauCards.Length; i++)
				{
					if(tableauCards[i].canAdd(uiCard.card))
					{
						return tableauCards[i];
					}
				}
			}

			return null;
		}

		public void showAutoComplete(bool state)
		{
			bottomPanel.showAutoComplete(state);
		}

		/// <summary>
		/// Hides the skip-animation button, then opens the winning panel with the results or closes
		/// it.
		/// </summary>
		public void showGameOver(bool state, int points = 0, int time=0, int total=0, int coins = 0, int startScore = 0)
		{
			bottomPanel.showSkipAnim(false, false);

			if(state){
				winningPanel.open();
				winningPanel.showGameOver(points, time, total, coins, startScore);
			}else{
				winningPanel.close();
			}
		}

		public void showThemeChallenges(bool state=true)
		{
			if(state)
			{
				themeChallengePanel.open();
			}
		}

		public void showRateUs()
		{
			rateUsPanel.open();
		}

		public void showQuitPanel(string title = "", string yes = "", string no = "", bool state=true)
		{
			if(state){
				quitGamePanel.open(title, yes, no);
			}else{
				quitGamePanel.close();
			}
		}

		public void showThemePanel(int themeId = 0, bool state=true, IDictionary<string, object> reward = null)
		{
			if(state){
				themePanel.open(themeId, reward);
			}else{
				themePanel.close();
			}
		}

		public void showAllThemePanel(bool state=true)
		{
			if(state){
				allThemesPanel.open();
			}else{
				allThemesPanel.close();
			}
		}

		public void showGotcha()
		{
			gotchaPanel.open();
		}

		public void showCoinGain(int coins)
		{
			coinPanel.open(coins);
		}

		/// <summary>
		/// Opening first closes the winning panel; closing also dismisses any CRM popup.
		/// </summary>
		public void showNewGame(bool state=true)
		{
			if(state){
				winningPanel.close();
				newGamePanel.open();
			}else{
				hidePopup();
				newGamePanel.close();
			}

		}

		/// <summary>
		/// Closes whichever of the three modal panels is open: daily challenge, winning or new
		/// game. isModalVisible checks the same three.
		/// </summary>
		public void closeModal()
		{
			if(dailyChallengePanel.gameObject.activeInHierarchy){
				showDailyChallenge(false);
			}

			if(winningPanel.gameObject.activeInHierarchy){
				showGameOver(false);
			}

			if(newGamePanel.gameObject.activeInHierarchy){
				showNewGame(false);
			}
		}

		public bool isModalVisible
		{
			get{
				if(newGamePanel.gameObject.activeInHierarchy)
				{
					return true;
				}

				if(dailyChallengePanel.gameObject.activeInHierarchy)
				{
					return true;
				}

				if(winningPanel.gameObject.activeInHierarchy)
				{
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// The settings and profile panels close any open modal before opening.
		/// </summary>
		public void showSettingsPanel(bool state=true)
		{
			if(state){
				closeModal();
				settingsPanel.open();
			}else{
				settingsPanel.close();
			}
		}

		public void showProfilePanel(bool state=true)
		{
			if(state){
				closeModal();
				profilePanel.open();
			}else{
				profilePanel.close();
			}
		}

		public void showLanguagePanel(bool state=true)
		{
			if(state){
				languagesPanel.open();
			}else{
				languagesPanel.close();
			}
		}

		public void showDailyChallenge(bool state=true)
		{
			if(state){
				dailyChallengePanel.open();
			}else{
				hidePopup();
				dailyChallengePanel.close();
			}
		}

		public void showInfoPanel(bool state=true)
		{
			if(state){
				infoPanel.open();
			}else{
				infoPanel.close();
			}
		}

        public void showStatsPanel(bool state=true)
        {
            if(state) {
                statsPanel.open();
            } else {
                statsPanel.close();
            }
        }

		public void ShowCoinStore(bool state=true)
		{
			if(state) {
				coinStorePanel.Open();
			} else {
				coinStorePanel.Close();
			}
		}


		/// <summary>
		/// Places the deck and foundations for the player's hand setting. On phones they copy
		/// anchor positions and the tableau piles stay put. In landscape the deck and foundations
		/// sit landscapeOffset from opposite screen edges, with the deck on the hand's side, and
		/// the tableau piles copy the landscape anchors.
		/// </summary>
		public void updateCardSide()
		{
			Debug.Log ("updateCardSide");

			if(SolitairePrefs.isRightHand)
			{
				if(Utils.isPhone){
					uiDeck.transform.position = rightDeck.transform.position;

					for(int i = 0; i < foundationCards.Length; i++)
					{
						foundationCards[i].transform.position = rightfoundationCards[i].transform.position;
					}
				}else{
					Debug.Log("screenWidth - landscapeOffset = "+ (screenWidth - landscapeOffset));
					Debug.Log("landscapeOffset = "+ (landscapeOffset));

					// With right-hand play in landscape, the deck goes to screenWidth -
					// landscapeOffset and the foundations to x = landscapeOffset; a 2272-wide
					// screen with offset 140 gives 2132 and 140.
					uiDeck.transform.position = new Vector3(screenWidth - landscapeOffset, landscapeRightDeck.transform.position.y, landscapeRightDeck.transform.position.z);
					for(int i = 0; i < foundationCards.Length; i++)
					{
						foundationCards[i].transform.position = new Vector3(landscapeOffset, landscapeRightFoundationCards[i].transform.position.y, landscapeRightFoundationCards[i].transform.position.z);
					}

					for(int i = 0; i < tableauCards.Length; i++)
					{
						tableauCards[i].transform.position = new Vector3(landscapeRightTableauCards[i].transform.position.x, landscapeRightTableauCards[i].transform.position.y, landscapeRightTableauCards[i].transform.position.z);
					}
				}
			}
			else
			{
				if(Utils.isPhone){
					uiDeck.transform.position = leftDeck.transform.position;

					for(int i = 0; i < foundationCards.Length; i++)
					{
						foundationCards[i].transform.position = leftfoundationCards[i].transform.position;
					}
				}else{
					uiDeck.transform.position = new Vector3(landscapeOffset, landscapeLeftDeck.transform.position.y, landscapeLeftDeck.transform.position.z);
					for(int i = 0; i < foundationCards.Length; i++)
					{
						foundationCards[i].transform.position = new Vector3(screenWidth - landscapeOffset, landscapeLeftFoundationCards[i].transform.position.y, landscapeLeftFoundationCards[i].transform.position.z);
					}

					for(int i = 0; i < tableauCards.Length; i++)
					{
						tableauCards[i].transform.position = new Vector3(landscapeLeftTableauCards[i].transform.position.x, landscapeLeftTableauCards[i].transform.position.y, landscapeLeftTableauCards[i].transform.position.z);
					}
				}
			}

			// The waste follows the deck's side, so it is moved after every side change.
			updateWasteCard();
		}

		public void showScoresMoves()
		{
			bottomPanel.showScoresMoves ();
		}

		/// <summary>
		/// Sets how many waste cards are displayed from the current card turn and moves the waste
		/// beside the deck. Phones use separate anchors for one-card and three-card turns;
		/// landscape uses the same position for both.
		/// </summary>
		public void updateWasteCard()
		{
			wasteCards.displayNum = GameData.instance.currentCardTurn;

			if(GameData.instance.currentCardTurn == 1)
			{
				if(Utils.isPhone){
					if(SolitairePrefs.isRightHand)
					{
						wasteCards.transform.position = rightWaste.transform.position;

					}
					else
					{
						wasteCards.transform.position = leftWaste.transform.position;
					}
				}else{
					if(SolitairePrefs.isRightHand)
					{
						wasteCards.transform.position = new Vector3(screenWidth - landscapeOffset, landscapeRightWasteCards.transform.position.y, landscapeRightWasteCards.transform.position.z);
					}
					else
					{
						wasteCards.transform.position = new Vector3(landscapeOffset, landscapeLeftWasteCards.transform.position.y, landscapeLeftWasteCards.transform.position.z);
					}
				}
			}
			else
			{
				if(Utils.isPhone){
					if(SolitairePrefs.isRightHand)
					{
						wasteCards.transform.position = rightWaste3Card.transform.position;

					}
					else
					{
						wasteCards.transform.position = leftWaste3Card.transform.position;
					}
				}else{
					if(SolitairePrefs.isRightHand)
					{
						wasteCards.transform.position = new Vector3(screenWidth - landscapeOffset, landscapeRightWasteCards.transform.position.y, landscapeRightWasteCards.transform.position.z);
					}
					else
					{
						wasteCards.transform.position = new Vector3(landscapeOffset, landscapeLeftWasteCards.transform.position.y, landscapeLeftWasteCards.transform.position.z);
					}
				}
			}

			wasteCards.bindUI(false);
		}

		/// <summary>
		/// Asks the CRM service for an event matching the trigger and shows it if it has a next
		/// step. The trigger is kept in curTrigger so that a deep_link_map_badge click can check
		/// the same trigger again.
		/// </summary>
		public void checkTrigger(string trigger, GameObject position=null, float width = 0)
		{
			Debug.Log ("checkTrigger: "+trigger);
			curTrigger = trigger;
			var ev = GS.Api.CRM.checkForEvent(trigger);

			if(ev!=null){
				checkNextEvent(ev, position, width);
			}
		}

		/// <summary>
		/// Shows the event only while ev.hasNext() is true; handlers call this again to move on
		/// after a popup is dismissed or fails to load.
		/// </summary>
		void checkNextEvent(gs.crm.CustomerRelationshipEvent ev, GameObject position=null, float width = 0){
			Debug.Log ("checkNextEvent");

			if(ev.hasNext()){
				displayEvent(ev, position, width);
			}
		}

		/// <summary>
		/// The CRM popup now on screen and its event, set by displayEvent and cleared by hidePopup;
		/// crmShield is the image placed behind the popup.
		/// </summary>
		Popup popup;
		gs.crm.CustomerRelationshipEvent ev;
		public Image crmShield;
		string curTrigger;

		/// <summary>
		/// Hides the shield and disables its Button if it has one, then hides and disposes the
		/// current popup and clears both references. When no popup is shown, it only hides the
		/// shield.
		/// </summary>
		public void hidePopup(){
			Debug.Log ("hidePopup");
			crmShield.gameObject.SetActive(false);
			if(crmShield.GetComponent<Button>()){
				crmShield.GetComponent<Button>().enabled = false;}

			if(popup!=null){
				popup.hide();
				popup.Dispose();
				popup = null;
				ev = null;
			}
		}

		public void showToopTip(string title, string description){
			toolTip.open(title, description);
		}

		public void showYesNo(UIYesNo.OnOKCallback ok, UIYesNo.OnCancelCallback cancel, string title = "",string header="" ,string yes="", string no = ""){
			yesNoPanel.open(ok, cancel, title, header, yes, no);
		}

		public void showQuitApp(UIQuitApp.OnOKCallback ok, UIQuitApp.OnCancelCallback cancel, string title = "",string header="" ,string yes="", string no = ""){
			quitAppPanel.open(ok, cancel);
		}

		/// <summary>
		/// Closes the theme panel when the use-theme panel invokes its callback.
		/// </summary>
		public void showUseTheme(){
			useThemePanel.open(()=>{
				themePanel.close();
			});
		}

		/// <summary>
		/// Stores the event's popup, attaches a load-failure handler and a button handler chosen by
		/// event type, positions the popup and shows it. Types other than the four handled here get
		/// only the load-failure handler before being shown.
		/// </summary>
		void displayEvent(gs.crm.CustomerRelationshipEvent ev, GameObject position=null, float width = 0){
			Debug.Log ("displayEvent: "+ev.type);

			popup = ev.popup;
			this.ev = ev;
			// Declared as null first so the lambda can refer to itself and unsubscribe; on failure
			// the popup is removed and the event's next step is tried.
			System.EventHandler<gs.popup.PopupEventArgs> loadFailed = null;
			loadFailed = (sender, e) => {
				popup.PopupLoadFailed -= loadFailed;
				hidePopup();
				checkNextEvent(ev, null, 0);
			};
			popup.PopupLoadFailed += loadFailed;

			if("sale".Equals(ev.type)){
				Debug.Log ("Sale");
				popup.onButtonClick += (sender, e) => {
					Debug.Log("onButtonClick: " + e.id);
					crmShield.gameObject.SetActive(false);
					popup.hide ();
					popup.Dispose ();
					popup = null;

					// Purchase or ok completes the sale event; any other button moves on to the
					// event's next step.
					if("purchase".Equals(e.id) || "ok".Equals(e.id)){
						ev.complete();
					}else{
						checkNextEvent(ev, null, 0);
					}
				};
			}else if("deep_link".Equals(ev.type)){
				Debug.Log ("deep_link");
				popup.onButtonClick += (sender, e) => {
					Debug.Log("onButtonClick: " + e.id);
					crmShield.gameObject.SetActive(false);
					popup.hide ();
					popup.Dispose ();
					popup = null;
					// Ok or click completes the event and, when its data has type web_url and a
					// link, opens that link; any other button moves on to the next step.
					if("ok".Equals(e.id) || "click".Equals(e.id)){
						ev.complete();

						if(ev.data.ContainsKey("type") && ev.data["type"] as string == "web_url" && ev.data.ContainsKey("link") )
						{
							Application.OpenURL(ev.data["link"] as string);
						}
					}else{
						checkNextEvent(ev, null, 0);
					}
				};

				if(!Utils.isPhone){
					popup.scale = MainGame.UIScalePopup.x;
				}else{
					popup.scale = MainGame.instance.mainCanvas.scaleFactor;
				}

				// Centers the popup in pixels: a 1136-wide screen and an 800-wide popup give x =
				// 168.
				popup.x = (Screen.width-popup.width)/2;
				popup.y = (Screen.height-popup.height)/2;

				crmShield.gameObject.SetActive(true);
				// The shield is placed at the screen's top-left corner and sized 1138 square, and
				// its Button is disabled so it does not act as a button.
				crmShield.transform.position = new Vector3(0, Screen.height ,0);
				crmShield.rectTransform.sizeDelta = new Vector3(1138, 1138);
				if(crmShield.GetComponent<Button>()){
					crmShield.GetComponent<Button>().enabled = false;}
			}else if("deep_link_map_badge".Equals(ev.type)){
				Debug.Log ("deep_link_map_badge");
				popup.onButtonClick += (sender, e) => {
					Debug.Log("onButtonClick: " + e.id);
					crmShield.gameObject.SetActive(false);
					popup.hide ();
					popup.Dispose ();
					popup = null;
					if("ok".Equals(e.id) || "click".Equals(e.id)){
						ev.complete();

						if(gs.data.Data.Opt<string>(ev.data, "type", null) == "web_url" && ev.data.ContainsKey("link") )
						{
							Application.OpenURL(ev.data["link"] as string);
						}

						// After a click the same trigger is checked again, so the next event for
						// it can appear.
						checkTrigger(curTrigger, position, width);
					}else{
						checkNextEvent(ev, null, 0);
					}
				};

				crmShield.gameObject.SetActive(true);

				// A non-zero width fits the popup to that many canvas units: width 200,
				// scaleFactor 2 and popup.width 800 give scale 0.5. The scale is reset to 1 before
				// popup.width is read.
				if(width!=0){

					popup.scale = 1;

					Debug.Log("scale: "+MainGame.instance.mainCanvas.scaleFactor);

					popup.scale = width * MainGame.instance.mainCanvas.scaleFactor / popup.width;

					Debug.Log("popup.scale: " + popup.scale);
				}
				// Sizes the shield in canvas units by dividing the popup's pixel size by the
				// canvas scaleFactor.
				crmShield.rectTransform.sizeDelta = new Vector3(popup.width/MainGame.instance.mainCanvas.scaleFactor, popup.height/MainGame.instance.mainCanvas.scaleFactor);
				if(position!=null)
				{
					crmShield.transform.position = position.transform.position;
				}
				// Moves the shield left by half the popup's width and up by half its height so the
				// popup is centered on the anchor; popup.y is measured from the top, hence
				// Screen.height minus the shield's y.
				crmShield.transform.position -= new Vector3((int)(popup.width/2), (int)(-popup.height/2));

				popup.x = (int)crmShield.transform.position.x;
				popup.y = Screen.height - (int)crmShield.transform.position.y;
			}else if("map_badge".Equals(ev.type)){
				Debug.Log ("map_badge");
				popup.onButtonClick += (sender, e) => {
					Debug.Log("onButtonClick: " + e.id);
					crmShield.gameObject.SetActive(false);
					popup.hide ();
					popup.Dispose ();
					popup = null;
					// Only a click completes the map badge and fires a map_badge_click_ trigger
					// named after the event's type; any other button just closes the popup.
					if("click".Equals(e.id)){
						ev.complete();

						checkTrigger("map_badge_click_"+ev.data["type"], null, 0);
					}
				};

				crmShield.gameObject.SetActive(true);
				// Without an anchor the shield follows the popup's current position, converted
				// from the popup's top-based y to bottom-based screen y; with an anchor, the popup
				// is centered on it as for deep_link_map_badge.
				crmShield.transform.position = new Vector3((int)popup.x, (int)(Screen.height - popup.y) ,0);
				crmShield.rectTransform.sizeDelta = new Vector3(popup.width/MainGame.instance.mainCanvas.scaleFactor, popup.height/MainGame.instance.mainCanvas.scaleFactor);
				// Uses Unity's object truth test, so a destroyed anchor counts as absent.
				if(position)
				{
					crmShield.transform.position = position.transform.position;
					crmShield.transform.position -= new Vector3((int)(popup.width/2), (int)(-popup.height/2));

					popup.x = (int)crmShield.transform.position.x;
					popup.y = Screen.height - (int)crmShield.transform.position.y;
				}
			}
			popup.show();
		}
	}
}
