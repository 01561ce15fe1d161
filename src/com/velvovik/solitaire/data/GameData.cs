/*
 * Holds the state of the current solitaire game in one lazily created shared instance: the stock
 * deck, counters for score, time and moves, challenge settings, hints and the undo history. The
 * scoring getters return standard or Vegas values depending on currentGameType. saveGame walks the
 * board's seven tableau columns, the waste and the four foundations through MainGame, packs them
 * with the counters into a JSON dictionary and stores it in PlayerPrefs under "gameState".
 * loadGame rebuilds the board from that data and then refreshes the UI. HistoryEvent records one
 * move and saves its two collections as type flags plus a column id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using gs.data;
using com.velvovik.solitaire.ui;

namespace com.velvovik.solitaire.data {
	public class GameData {

		/// <summary>
		/// The stock, meaning cards not yet on the board; saveGame writes it under "deck" and
		/// loadGame rebuilds it.
		/// </summary>
		public Deck				deck;
		private bool			_isPlaying;

		public bool				isPlaying {
			get { return _isPlaying; }
			set { _isPlaying = value; }
		}

		public bool				isDealing;

		private bool			_isGameActive;

		public bool				isGameActive {
			get { return _isGameActive; }
			// Starts the game through MainGame only when the flag goes from false to true while
			// isNewGame is set. Because loadGame clears isNewGame first, resuming a saved game
			// does not restart it.
			set { 

				if( !_isGameActive && value && isNewGame )
				{
					MainGame.instance.startGame();
				}

				_isGameActive = value;
			}
		}

		public bool 			isNewGame;
		public bool				isAutoComplete;

		/// <summary>
		/// Set by createDeck to the text of the deck as created, so the same deal can be rebuilt by
		/// passing this string back to createDeck.
		/// </summary>
		public string			lastDeck = string.Empty;

		public string			gameType = string.Empty;

		public int				score;
		public float			time;
		public int				moves;

		public int				timeBonus;
		public int				points;
		public int				limitedDecks;
		public int				currentCardTurn = 1;
		public int				curDecksTurned = 0;
		public int				decksTurnedNoPoints = 0;
		public int				pointsGainedSinceLastTurn;

		public bool				isChallengeGame = false;
		public bool				isThemeChallengeGame = false;
		public int				themeChallengeID = 0;
		public string			themeChallengeDeck;
		public string			themeChallengeType;
		public int				themeChallengeTheme = -1;
		public int				dailyChallengeId = 0;

		public int				scoreBonus = 700000;

		public SCORING			currentGameType;

		public string			startingDeck = string.Empty;



		// Reward
		public int				starsGained;

		// AFTER WIN

		public bool				wonLastGame;
		public int				numDecksSeen;

		// SCORING

		public bool				undoPerPoint;

		// Hint

		public int				startScore;

		public bool				showHints;

		public List<HintMove>	hintMoves = new List<HintMove>();
		/// <summary>
		/// Starts at -1, which is before any valid index into hintMoves.
		/// </summary>
		public int				curHint = -1;

		public List<UICard>		hintCards = new List<UICard>();

		/// <summary>
		/// Standard scoring values; the getters below substitute Vegas values or zero when
		/// currentGameType is SCORING.VEGAS.
		/// </summary>
		private int				_foundationAcePoints = 15;
		private int				_foundationPoints = 10;
		private int				_moveTurnedPoints = 5;
		private int				_movePoints = 5;
		private int				_undoPoints = -15;
		private int				_wastePoints = -50;

		/// <summary>
		/// Vegas starting score; the two private Vegas values feed foundationPoints,
		/// foundationAcePoints and undoFoundationPoints.
		/// </summary>
		public int				startVegasScore = -52;
		private int				_foundationVegasPoints = 5;
		private int				_undoVegasPoints = -5;

		public int				foundationPoints {
			get {
				if( currentGameType == SCORING.VEGAS )
				{
					return _foundationVegasPoints;
				}
				return _foundationPoints; 
			}
		}

		public int				foundationAcePoints {
			get {
				if( currentGameType == SCORING.VEGAS )
				{
					return _foundationVegasPoints;
				}
				return _foundationAcePoints; 
			}
		}

		public int				moveTurnedPoints {
			get {
				if( currentGameType == SCORING.VEGAS )
				{
					return 0;
				}

				return _moveTurnedPoints; 
			}
		}

		public int				movePoints {
			get { 
				if( currentGameType == SCORING.VEGAS )
				{
					return 0;
				}

				return _movePoints; 
			}
		}

		/// <summary>
		/// Undoing a foundation move costs -5 under Vegas, while undoPoints below costs nothing
		/// there. Under standard scoring both cost -15.
		/// </summary>
		public int				undoFoundationPoints {
			get {
				if( currentGameType == SCORING.VEGAS )
				{
					return _undoVegasPoints;
				}

				return _undoPoints; 
			}
		}

		public int				undoPoints {
			get {
				if( currentGameType == SCORING.VEGAS )
				{
					return 0;
				}

				return _undoPoints; 
			}
		}

		public int				wastePoints {
			get {
				if( currentGameType == SCORING.VEGAS )
				{
					return 0;
				}

				return _wastePoints; 
			}
		}

		public int minTime = 10;

		private static GameData _instance;

		public static GameData instance {
			get {
				if( _instance == null )
				{
					_instance = new GameData();
				}

				return _instance;
			}
		}

		public GameData() {
			deck = new Deck();
			isPlaying = false;
		}

		/// <summary>
		/// Resets the per-game counters, the stock and the history, but leaves score, game type and
		/// challenge fields unchanged. isGameActive goes through its setter, and a false value
		/// never triggers startGame.
		/// </summary>
		public void clear() {
			deck.clear();

			isPlaying = false;
			isDealing = false;
			isGameActive = false;
			isAutoComplete = false;

			startScore = 0;
			time = 0;
			moves = 0;

			curDecksTurned = 0;
			decksTurnedNoPoints = 0;

			pointsGainedSinceLastTurn = 0;

		    numDecksSeen = 0;

		    history.Clear();
		}

		/// <summary>
		/// An empty string deals a fresh shuffled deck, and any other string is parsed two
		/// characters per card in the given order. Either way, lastDeck is refreshed from the
		/// result.
		/// </summary>
		public void createDeck( string deckString = "" ) {

			if( deckString == string.Empty )
			{
				// Deck.createDeck appends, so the deck should be empty here to end up with exactly
				// 52 cards.
				deck.createDeck();
				deck.shuffle();
			}
			else
			{
				deck.parseDeckString( deckString );
			}

			lastDeck = deck.getDeckString();
		}

		public void playFlipSound() {
			if( SolitairePrefs.playSounds )
			{
				MainGame.instance.soundManager.flipSound.Play();
			}
		}

		public void playWrongSound() {
			if( SolitairePrefs.playSounds )
			{
				MainGame.instance.soundManager.badMoveSound.Play();
			}
		}

		public void playDeal() {
			if( SolitairePrefs.playSounds )
			{
				MainGame.instance.soundManager.dealSound.Play();
			}
		}

		public void playClick() {
			if( SolitairePrefs.playSounds )
			{
				MainGame.instance.soundManager.badMoveSound.Play();
			}
		}

		public void playPreWin() {
			if( SolitairePrefs.playSounds )
			{
				// The preWin clip is checked for null before it is played.
				if( MainGame.instance.soundManager.preWin != null)
				{
					MainGame.instance.soundManager.preWin.Play();
				}
			}
		}

		/// <summary>
		/// No sound is played for tally or spread.
		/// </summary>
		public void playTally() {
		}

		public void playSpread() {
		}

		public void playUndo() {
			if( SolitairePrefs.playSounds )
			{
				MainGame.instance.soundManager.undoSound.Play();
			}
		}

		public void playLoser() {
			if( SolitairePrefs.playSounds )
			{
				MainGame.instance.soundManager.loseSound.Play();
			}
		}

		public void playWinner() {
			if( SolitairePrefs.playSounds )
			{
				MainGame.instance.soundManager.winSound.Play();
			}
		}

		public void playCountUp() {
			if( SolitairePrefs.playSounds )
			{
				MainGame.instance.soundManager.countUpClip.Play();
			}
		}

		public void playStamp() {
			if( SolitairePrefs.playSounds )
			{
				MainGame.instance.soundManager.stampClip.Play();
			}
		}

		public void playCoinGain() {
			if( SolitairePrefs.playSounds )
			{
				MainGame.instance.soundManager.coinGain.Play();
			}
		}

		/// <summary>
		/// Move records kept in order; saveGame serializes each with toJSON, and loadGame appends
		/// the restored ones.
		/// </summary>
		public List<HistoryEvent>	history = new List<HistoryEvent>();

		public void addHistoryEvent( HistoryEvent he ) {
			history.Add( he );
		}

		public string	deviceToken = string.Empty;

		public void saveGame() {

			// A game that is not in progress removes any saved state, so loadGame then finds
			// nothing to resume.
			if( !instance.isPlaying )
			{
				PlayerPrefs.DeleteKey( "gameState" );
				return;
			}

			var data = new Dictionary<string, object>();
			var curString = string.Empty;

			// Each of the seven tableau columns is saved as three characters per card: rank, suit,
			// and v or h for face up or down. Example: a face-down king of hearts followed by a
			// face-up queen of spades gives "KhhQsv".
			for( var i = 0; i < 7; i ++ )
			{
				curString = string.Empty;
				for( var j = 0; j < MainGame.instance.gameBoard.tableauCards[i].uiCards.Count; j ++ )
				{
					var uiCard = MainGame.instance.gameBoard.tableauCards[i].uiCards[j];
					curString += uiCard.card.cardString();
					if( uiCard.card.visible )
					{
						curString += "v";
					}
					else
					{
						curString += "h";
					}
				}

				data.Set( "tableau" + i.ToString(), curString );
			}

			// Waste and foundation cards are written with two characters each and no visibility
			// flag; loadGame turns them all face up.
			curString = string.Empty;

			for( var i = 0; i < MainGame.instance.gameBoard.wasteCards.uiCards.Count; i ++ )
			{
				var uiCard = MainGame.instance.gameBoard.wasteCards.uiCards[i];
				curString += uiCard.card.cardString();
			}

			data.Set( "waste", curString );

			for( var i = 0; i < 4; i ++ )
			{
				curString = string.Empty;
				for( var j = 0; j < MainGame.instance.gameBoard.foundationCards[i].uiCards.Count; j ++ )
				{
					var uiCard = MainGame.instance.gameBoard.foundationCards[i].uiCards[j];
					curString += uiCard.card.cardString();
				}

				data.Set( "foundation" + i.ToString(), curString );
			}

			// Stock cards are written in list order, top first.
			curString = string.Empty;

			for( var i = 0; i < deck.cards.Count; i ++ )
			{
				var card = deck.cards[i];
				curString += card.cardString();
			}

			// The history key is written only when there is at least one event, and loadGame
			// checks whether it is present.
			if( history.Count > 0 )
			{
				var historyList = new List<object>();
				for( var i = 0; i < history.Count; i ++ )
				{
					var he = history[i];
					historyList.Add( he.toJSON() );
				}

				data.Set( "history", historyList );
			}

			data.Set( "deck", curString );
			data.Set( "moves", moves );
			data.Set( "time", time );
			data.Set( "score", score );
			data.Set( "isGameActive", isGameActive );
			data.Set( "isPlaying", isPlaying );
			data.Set( "curDecksTurned", curDecksTurned );
			data.Set( "limitedDecks", limitedDecks );
			data.Set( "startScore", startScore );

			data.Set( "gameType", gameType );
			data.Set( "currentGameType", (int)currentGameType) ;
			data.Set( "currentCardTurn", currentCardTurn );
			data.Set( "isChallengeGame", isChallengeGame );
			data.Set( "isThemeChallengeGame", isThemeChallengeGame );
			data.Set( "themeChallengeTheme", themeChallengeTheme );
			data.Set( "themeChallengeID", themeChallengeID );

			var dataString = gs.data.JSON.Stringify( data );

			PlayerPrefs.SetString( "gameState", dataString );
		}

		public void loadGame() {
			
			// When nothing is saved, the method returns without changing anything.
			if( !PlayerPrefs.HasKey( "gameState" ) )
			{
				return;
			}

			var curString = PlayerPrefs.GetString( "gameState" );
			var data = gs.data.JSON.Parse<Dictionary<string,object>>( curString );

			for( var i = 0; i < 7; i ++ )
			{
				var keyString = "tableau" + i.ToString();
				if( data.ContainsKey( keyString ) )
				{
					var cardString = data.Opt( keyString, string.Empty ).ToCharArray();
					// The stride of three matches the rank, suit and visibility layout that
					// saveGame writes for tableau columns.
					for( var j = 0; j < cardString.Length; j += 3 )
					{

						var value = cardString[j];
						var suit = cardString[j+1];
						var vString = cardString[j+2];

						var card = UICardManager.instance.getCard();
						card.card = new Card( value, suit );
						if( vString == 'v' )
						{
							card.card.visible = true;
						}
						else
						{
							card.card.visible = false;
						}

						MainGame.instance.gameBoard.tableauCards[i].addCard( card, false );


					}
				}

				// Whatever the saved flag says, the last card of each non-empty column is turned
				// face up and rebound to the UI.
				if( MainGame.instance.gameBoard.tableauCards[i].uiCards.Count > 0 )
				{
					var pos = MainGame.instance.gameBoard.tableauCards[i].uiCards.Count - 1;
					if( !MainGame.instance.gameBoard.tableauCards[i].uiCards[pos].card.visible )
					{
						MainGame.instance.gameBoard.tableauCards[i].uiCards[pos].card.visible = true;
						MainGame.instance.gameBoard.tableauCards[i].uiCards[pos].bindUI( false );
					}
				}
			}

			for( var i = 0; i < 4; i ++ )
			{
				var keyString = "foundation" + i.ToString();
				if( data.ContainsKey( keyString ) )
				{
					var cardString = data.Opt( keyString, string.Empty ).ToCharArray();
					for( var j = 0; j < cardString.Length; j += 2 )
					{

						var value = cardString[j];
						var suit = cardString[j+1];

						var card = UICardManager.instance.getCard();
						card.card = new Card( value, suit );
						card.card.visible = true;
						MainGame.instance.gameBoard.foundationCards[i].addCard( card, false );

					}
				}
			}

			if( data.ContainsKey( "waste" ) )
			{
				var cardString = data.Opt( "waste", string.Empty ).ToCharArray();
				for( var j = 0; j < cardString.Length; j += 2 )
				{

					var value = cardString[j];
					var suit = cardString[j+1];

					var card = UICardManager.instance.getCard();
					card.card = new Card( value, suit );
					card.card.visible = true;
					MainGame.instance.gameBoard.wasteCards.addCard( card, false );
				}
			}


			// The stock is emptied before refilling, so cards from a previous game do not remain.
			deck.clear();

			if( data.ContainsKey( "deck" ) )
			{
				var cardString = data.Opt( "deck", string.Empty ).ToCharArray();
				for( int i = 0; i < cardString.Length; i += 2 )
				{
					var value = cardString[i];
					var suit = cardString[i+1];

					var card = new Card( value, suit );
					deck.addCard( card );
				}

			}

			if( data.ContainsKey( "history" ) )
			{
				// History entries are rebuilt with fromJSON, which looks up owners on the current
				// board, so the board collections must already exist when this runs.
				var jsonHistory = QuameVio.PandaPop.GS2.GSDataUtils.GetArray( data as Dictionary<string, object>, "history" );

				for( int i = 0; i < jsonHistory.Count; i ++ )
				{
					var he = new HistoryEvent();
					he.fromJSON( jsonHistory[i] as IDictionary<string, object> );
					history.Add( he );
				}

			}

			moves 					= data.Opt( "moves", 0 );
			time 					= data.Opt( "time", 0f );
			score 					= data.Opt( "score", 0 );
			curDecksTurned 			= data.Opt( "curDecksTurned", 0 );
			limitedDecks 			= data.Opt( "limitedDecks", 0 );
			startScore 				= data.Opt( "startScore", 0 );

			// Missing keys fall back to defaults, for example gameType "1card" and currentGameType
			// 0.
			gameType 				= data.Opt( "gameType", "1card" );
			currentGameType 		= (SCORING) data.Opt( "currentGameType", 0 );	
			currentCardTurn 		= data.Opt( "currentCardTurn", 0 );
			isChallengeGame			= data.Opt( "isChallengeGame", false );
			isThemeChallengeGame	= data.Opt( "isThemeChallengeGame", false );
			themeChallengeID		= data.Opt( "themeChallengeID", 0 );
			themeChallengeTheme		= data.Opt( "themeChallengeTheme", 0 );
			// Cleared before isGameActive is assigned, so the setter does not call startGame for a
			// resumed game.
			isNewGame				= false;
			isGameActive			= data.Opt( "isGameActive", false );
			isPlaying				= data.Opt( "isPlaying", false );

			// The UI is refreshed only after every field has been restored, so score, moves and
			// time display the loaded values.
			MainGame.instance.gameBoard.bindUI( true );
			MainGame.instance.gameBoard.fadeInCards();
			MainGame.instance.gameBoard.updateScore();
			MainGame.instance.gameBoard.updateMoves();
			MainGame.instance.gameBoard.updateTime();
			MainGame.instance.gameBoard.updateCardSide();
		}

		public void cardsShown() {
		}
	}

}

/// <summary>
/// One undoable move: its type, how many cards moved, the scores before and after, the target
/// position, whether a card was turned, and the collections it came from and went to.
/// </summary>
public class HistoryEvent {
	public string 							type;
	public int 								count;
	public com.velvovik.solitaire.ui.UICardCollection 	oldOwner;
	public com.velvovik.solitaire.ui.UICardCollection 	newOwner;
	public int 								oldScore;
	public int 								score;
	public int 								newPosition;
	public bool 							turned;

	public IDictionary<string, object> toJSON() {
		var data = new Dictionary<string,object>();
		data.Set( "type", type );
		data.Set( "count", count );
		data.Set( "oldScore", oldScore );
		data.Set( "score", score );
		data.Set( "newPosition", newPosition );
		data.Set( "turned", turned );

		// Each owner is stored as three collection-type flags plus its column id; when an owner is
		// absent, none of its keys are written.
		if( oldOwner )
		{
			data.Set( "oldisFoundation", oldOwner.isFoundation );
			data.Set( "oldisWaste", oldOwner.isWaste );
			data.Set( "oldisTableau", oldOwner.isTableau );
			data.Set( "oldcolumnId", oldOwner.columnId );
		}

		if( newOwner )
		{
			data.Set( "newisFoundation", newOwner.isFoundation );
			data.Set( "newisWaste", newOwner.isWaste );
			data.Set( "newisTableau", newOwner.isTableau );
			data.Set( "newcolumnId", newOwner.columnId );
		}

		return data;
	}

	public void fromJSON( IDictionary<string,object> json ) {

		type 						= json.Opt<string>( "type", null );
		count 						= json.Opt( "count", 0 );
		oldScore 					= json.Opt( "oldScore", 0 );
		score 						= json.Opt( "score", 0 );
		newPosition 				= json.Opt( "newPosition", 0 );
		turned 						= json.Opt( "turned", false );

		// Owners are restored only when oldcolumnId is present, so an event saved with only a new
		// owner keeps both owners null.
		if( json.Has( "oldcolumnId" ) )
		{
			// Stored column ids are treated as one-based, so id 1 maps to index 0 of
			// foundationCards or tableauCards. The waste branch ignores the index.
			var position = json.Opt( "oldcolumnId", 0 ) - 1;

			if( json.Opt( "oldisFoundation", false ) )
			{
				oldOwner = com.velvovik.solitaire.MainGame.instance.gameBoard.foundationCards[position];
			}
			else if( json.Opt( "oldisWaste", false ) )
			{
				oldOwner = com.velvovik.solitaire.MainGame.instance.gameBoard.wasteCards;
			}
			else if( json.Opt( "oldisTableau", false ) )
			{
				oldOwner = com.velvovik.solitaire.MainGame.instance.gameBoard.tableauCards[position];
			}

			position = json.Opt( "newcolumnId", 0 ) - 1;

			if( json.Opt( "newisFoundation", false ) )
			{
				newOwner = com.velvovik.solitaire.MainGame.instance.gameBoard.foundationCards[position];
			}
			else if( json.Opt( "newisWaste", false ) )
			{
				newOwner = com.velvovik.solitaire.MainGame.instance.gameBoard.wasteCards;
			}
			else if( json.Opt( "newisTableau", false ) )
			{
				newOwner = com.velvovik.solitaire.MainGame.instance.gameBoard.tableauCards[position];
			}
		}

	}
}
