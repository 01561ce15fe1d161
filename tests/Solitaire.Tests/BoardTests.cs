/*
 * Plays the shared game through the board's own calls and checks piles, score, moves, panels,
 * coins and stats after each step. Tests deal known decks, built by Layout or taken from
 * Game.easyWin. Most then act through Tap, Click and Turn, which run the game loop until the cards
 * land so the next assertion sees a still board; Drag leaves that wait to its caller. All tests
 * share the one game from GameFixture and run one at a time. Each Vegas test puts standard scoring
 * back through Standard in a finally block, so a failed assertion does not leave Vegas scoring for
 * the next test.
 */
using System.Collections.Generic;
using System.Text;
using com.velvovik.soliatire;
using com.velvovik.solitaire;
using com.velvovik.solitaire.data;
using com.velvovik.solitaire.data.state;
using com.velvovik.solitaire.ui;
using com.velvovik.solitaire.utils;
using gs.data;
using UnityEngine;
using Xunit;

namespace Solitaire.Tests {
	// The board's jobs (issue 9), each from its start as the player reaches it, then the rules
	// they rest on.
	[Collection( "game" )]
	public class BoardTests {
		/// <summary>
		/// xUnit hands in the collection's shared fixture. Nothing is kept from it, but asking for
		/// it means the game is built, dealt and through its tutorial before these tests run.
		/// </summary>
		public BoardTests( GameFixture fixture ) {
		}

		/// <summary>
		/// Shortcuts that re-read Game on every use, so they point at the one running game; tableau
		/// piles are indexed 0 to 6.
		/// </summary>
		static MainGame main { get { return Game.main; } }
		static UIGameBoard board { get { return Game.board; } }
		static GameData data { get { return Game.main.gameData; } }
		static UICardCollection[] piles { get { return Game.board.tableauCards; } }

		// A deck string as the deal reads it: piles[j] holds pile j's j+1 cards, bottom to top;
		// the stock follows, dealt from its first card. "--" is a card that plays no part, filled
		// with the unused cards in suit and rank order, as is the rest of the stock.
		static string Layout( string[] piles, string stock = "" ) {
			HashSet<string> used = new HashSet<string>();
			List<string> slots = new List<string>();
			// Deal order is row by row: row i gives one card to each pile j from i to 6, read from
			// characters 2i and 2i+1 of that pile's string. The 7 rows give 7+6+5+4+3+2+1 = 28
			// tableau slots; in moves, row 0 reads Ac, Kh, then pile 2's bottom card.
			for( int i = 0; i < 7; i++ ) {
				for( int j = i; j < 7; j++ ) {
					slots.Add( piles[j].Substring( 2 * i, 2 ) );
				}
			}
			// The stock always gets 24 slots (48 characters); a shorter stock string leaves the
			// rest as "--".
			for( int i = 0; i < 48; i += 2 ) {
				slots.Add( i < stock.Length ? stock.Substring( i, 2 ) : "--" );
			}
			// Each named card may appear once, and a repeat fails the test before any filling is
			// done.
			foreach( string card in slots ) {
				Assert.True( card == "--" || used.Add( card ), "card twice" );
			}
			// Unused cards queue in suit order s, h, c, d and rank order ace to king. With
			// distinct valid names, the 52 slots leave as many unused cards as "--" slots. In
			// moves the first "--" is pile 2's bottom card, and it gets the As, the first unused
			// card.
			Queue<string> unused = new Queue<string>();
			foreach( char suit in "shcd" ) {
				foreach( char rank in "A23456789TJQK" ) {
					if( !used.Contains( "" + rank + suit ) ) {
						unused.Enqueue( "" + rank + suit );
					}
				}
			}
			// Each "--" slot, taken in deal order, gets the next unused card, so the filler cards
			// land in the same places on every run.
			StringBuilder deck = new StringBuilder();
			foreach( string card in slots ) {
				deck.Append( card == "--" ? unused.Dequeue() : card );
			}
			return deck.ToString();
		}

		// Tops: Ac | 2c | 3h | 8s over Qd | 9h over Jh | Tc | 5d; the stock starts with 7h.
		static readonly string moves = Layout( new[] { "Ac", "Kh2c", "----3h", "----Qd8s", "------Jh9h", "----------Tc", "------------5d" }, "7h" );

		/// <summary>
		/// Counts down from the top, where below 0 is the top card, and marks a face-down card with
		/// "?", as in "Qd?".
		/// </summary>
		static string Top( UICardCollection pile, int below = 0 ) {
			UICard card = pile.uiCards[pile.uiCards.Count - 1 - below];
			return card.card.cardString() + ( card.card.visible ? "" : "?" );
		}

		// Runs the loop until the cards have landed.
		static void Wait() {
			// Fails if cards are still not clickable or a deal is still running after 10 seconds
			// of loop time, then steps two more frames before the caller checks.
			Assert.True( Host.RunUntil( () => UICard.canClick && !data.isDealing, 10f ), "the move did not end" );
			Game.Step( 2 );
		}

		static void Click( UICard card ) {
			card.OnClicked();
			Wait();
		}

		/// <summary>
		/// Needs a pile with at least one card, since it always takes the last one.
		/// </summary>
		static void Tap( UICardCollection pile ) {
			Click( pile.uiCards[pile.uiCards.Count - 1] );
		}

		/// <summary>
		/// Clicks the stock. It turns cards to the waste or, once empty, takes the waste back, as
		/// the stock test shows.
		/// </summary>
		static void Turn() {
			board.uiDeck.OnClicked();
			Wait();
		}

		// Drags the card with the pointer and lets go over the target pile's top card.
		static void Drag( UICard card, UICardCollection target ) {
			// The pointer sits 5 units right of and below the card, and the same offset over the
			// target's top card, or over the pile itself when it is empty. Drag runs no wait of
			// its own, so callers follow it with Wait or Settle.
			Input.mousePosition = card.transform.position + new Vector3( 5f, -5f, 0f );
			card.OnBeginDrag();
			Game.Step();
			Vector3 over = target.uiCards.Count > 0 ? target.uiCards[target.uiCards.Count - 1].transform.position : target.transform.position;
			Input.mousePosition = over + new Vector3( 5f, -5f, 0f );
			card.OnDrag();
			Game.Step();
			card.OnEndDrag();
		}

		[Fact]
		public void TapMovesCardsHomeAndStacksAcrossAndScores() {
			Game.Deal( moves );
			Tap( piles[0] );
			// Running score: Ac home 15, 2c home 25, 8s onto 9h 30, the 9h with the 8s onto the Tc
			// 35, 7h from the waste onto the 8s 40. The six moves include the stock turn.
			Assert.Equal( new[] { 0, 1, 15 }, new[] { piles[0].uiCards.Count, board.foundationCards[0].uiCards.Count, data.score } );
			Tap( piles[1] );
			Assert.Equal( new[] { 2, 25 }, new[] { board.foundationCards[0].uiCards.Count, data.score } );
			Assert.Equal( "Kh", Top( piles[1] ) );

			// 8s onto 9h uncovers the Qd, which turns up.
			Tap( piles[3] );
			Assert.Equal( "8s", Top( piles[4] ) );
			Assert.Equal( "Qd", Top( piles[3] ) );
			Assert.Equal( 30, data.score );
			// The 9h carries the 8s onto the Tc and uncovers the Jh.
			Click( piles[4].uiCards[piles[4].uiCards.Count - 2] );
			Assert.Equal( new[] { "8s", "9h", "Tc" }, new[] { Top( piles[5] ), Top( piles[5], 1 ), Top( piles[5], 2 ) } );
			Assert.Equal( "Jh", Top( piles[4] ) );
			Assert.Equal( 35, data.score );
			// From the waste to the tableau.
			Turn();
			Tap( board.wasteCards );
			Assert.Equal( "7h", Top( piles[5] ) );
			Assert.Empty( board.wasteCards.uiCards );
			Assert.Equal( 40, data.score );
			Assert.Equal( 6, data.moves );
			Assert.Equal( Text( "TEXT_SCORE", 40 ), board.bottomPanel.score.text );

			// The 5d fits nowhere: it stays and the wrong-move sound plays.
			main.soundManager.badMoveSound.Stop();
			piles[6].uiCards[6].OnClicked();
			// The sound is checked right after the click, before any loop runs. Score and moves
			// stay at 40 and 6 because a refused card counts as no move.
			Assert.True( main.soundManager.badMoveSound.isPlaying );
			Wait();
			Assert.Equal( "5d", Top( piles[6] ) );
			Assert.Equal( 7, piles[6].uiCards.Count );
			Assert.Equal( new[] { 40, 6 }, new[] { data.score, data.moves } );
		}

		[Fact]
		public void DragDropsOnALegalPileAndPutsBackAnyOtherDrop() {
			Game.Deal( moves );
			// piles[3].uiCards[3] is the 8s, the top of that four-card pile. A legal drop scores 5
			// and counts one move, as a tap does.
			Drag( piles[3].uiCards[3], piles[4] );
			Wait();
			Assert.Equal( "8s", Top( piles[4] ) );
			Assert.Equal( "Qd", Top( piles[3] ) );
			Assert.Equal( new[] { 5, 1 }, new[] { data.score, data.moves } );

			// The 5d cannot go on the 3h, so the wrong-move sound starts as soon as the drag ends.
			UICard five = piles[6].uiCards[6];
			Vector3 at = five.transform.position;
			main.soundManager.badMoveSound.Stop();
			Drag( five, piles[2] );
			Assert.True( main.soundManager.badMoveSound.isPlaying );
			// The card flies back without holding the board.
			Game.Settle();
			Assert.Equal( "3h", Top( piles[2] ) );
			// After the put-back, the same card object is on top again, parented to the card
			// beneath it and at its old position, and no drag is left in progress.
			Assert.Same( five, piles[6].uiCards[6] );
			Assert.Same( piles[6].uiCards[5].transform, five.transform.parent );
			Assert.Equal( at, five.transform.position );
			Assert.Equal( new[] { 5, 1 }, new[] { data.score, data.moves } );
			Assert.Null( UICard.draggedCard );
		}

		// Deals in Vegas scoring; the caller puts standard scoring back.
		static void DealVegas( string deck, int draw ) {
			SolitairePrefs.cardsTurned = draw;
			SolitairePrefs.scoringMode = SCORING.VEGAS;
			main.newGame( deck, true );
			Game.WaitDeal();
		}

		// Back to standard scoring, with a standard game on the board.
		static void Standard() {
			// Turns cumulative off so later Vegas deals open at the plain base, and closes a
			// winning panel that a Vegas test may leave open. Deal then sets standard scoring
			// itself.
			SolitairePrefs.vegasCumulative = false;
			board.winningPanel.close();
			Game.Deal( moves );
		}

		static string Text( string key, object value ) {
			// Builds a panel text from the dictionary's entry for the key, a space and the value,
			// e.g. TEXT_SCORE then " 40".
			return GameDictionary.instance.getKey( key ) + " " + value;
		}

		// Each stock card of easyWin goes home from the waste.
		static void PlayStockHome( int cards ) {
			// In draw 1 each turn puts easyWin's next stock card on the waste: As to 6s, then the
			// hearts, clubs and diamonds. Each one fits its foundation in turn, so 12 turns play
			// spades and hearts through the sixes.
			for( int i = 0; i < cards; i++ ) {
				Turn();
				Tap( board.wasteCards );
			}
		}

		// Then easyWin's tableau cards go home, all of them or all but the kings.
		static void PlayTableauHome( bool kings ) {
			UICardCollection next;
			// Takes the first pile, in pile order, whose top card is not a king (value 12), or any
			// top card when kings is set, and taps it. The loop stops when no pile qualifies, so
			// with kings false the four kings remain.
			while( ( next = System.Array.Find( piles, p => p.uiCards.Count > 0 && ( kings || p.uiCards[p.uiCards.Count - 1].card.value != 12 ) ) ) != null ) {
				Tap( next );
			}
		}

		[Fact]
		public void NewGameDealsInDrawOneAndThreeAfterTheInterstitialCloses() {
			Game.Deal( moves );
			SolitaireAdManager ads = SolitaireAdManager.instance;
			int adDelay = ads.adDelay;
			// An interstitial may follow a video only after a while; this test wants one now.
			ads.adDelay = 0;
			try {
				foreach( int draw in new[] { 3, 1 } ) {
					SolitairePrefs.cardsTurned = draw;
					int shown = MoPub.shownAds.Count;
					// In standard scoring cancel opens the new-game panel; the Vegas test shows
					// the same call opening the quit panel.
					board.bottomPanel.cancel();
					Assert.True( board.newGamePanel.gameObject.activeSelf );
					// The panel asks for an interstitial, which loads on a later frame.
					Host.RunFor( 0.5f );
					board.newGamePanel.OnNewGame();
					Assert.False( board.newGamePanel.gameObject.activeSelf );
					// Until the interstitial closes, the shield covers the board and every pile is
					// empty. Once the deal follows, exactly one more ad has been shown.
					Assert.True( main.adShield.activeSelf );
					Assert.All( piles, p => Assert.Empty( p.uiCards ) );
					Game.WaitDeal();
					Assert.Equal( shown + 1, MoPub.shownAds.Count );
					Assert.False( main.adShield.activeSelf );
					// Pile i holds i+1 cards with only the top one face up. The 28 tableau cards
					// leave 24 in the stock.
					for( int i = 0; i < 7; i++ ) {
						Assert.Equal( i + 1, piles[i].uiCards.Count );
						Assert.Single( piles[i].uiCards.FindAll( c => c.card.visible ) );
						Assert.True( piles[i].uiCards[i].card.visible );
					}
					Assert.Equal( 24, data.deck.getSize() );
					Assert.Empty( board.wasteCards.uiCards );
					Assert.Equal( new[] { 0, 0, draw }, new[] { data.score, data.moves, data.currentCardTurn } );
					// The game type names the draw, "3card" then "1card".
					Assert.Equal( draw + "card", data.gameType );
					Assert.Equal( Text( "TEXT_SCORE", 0 ), board.bottomPanel.score.text );
					Assert.Equal( Text( "TEXT_MOVES", 0 ), board.bottomPanel.moves.text );
				}
			} finally {
				// The ad delay and draw 1 go back even when an assertion fails, because later
				// tests use the same game.
				ads.adDelay = adDelay;
				SolitairePrefs.cardsTurned = 1;
			}
		}

		[Fact]
		public void StockTurnsOneOrThreeAndTakesTheWasteBackAtMinusFifty() {
			// Draw 1 on easyWin: one turn moves the As to the waste, leaves 23 in the stock and
			// counts as a move.
			Game.Deal( Game.easyWin, 1 );
			Turn();
			Assert.Equal( new[] { 1, 23, 1 }, new[] { board.wasteCards.uiCards.Count, data.deck.getSize(), data.moves } );
			Assert.Equal( "As", Top( board.wasteCards ) );

			// Draw 3: each turn's third card is the next spade, which goes home.
			Game.Deal( Layout( new[] { "--", "----", "------", "--------", "----------", "------------", "--------------" }, "----As----2s----3s----4s----5s" ), 3 );
			for( int i = 0; i < 5; i++ ) {
				Turn();
				// After turn i the stock holds 24 − 3(i+1): 21, 18, 15, 12 and 9. Each tap sends a
				// spade home, 15 for the ace and 10 for each other card, 55 in all.
				Assert.Equal( 21 - 3 * i, data.deck.getSize() );
				Assert.Equal( "A2345"[i] + "s", Top( board.wasteCards ) );
				Tap( board.wasteCards );
			}
			Assert.Equal( 55, data.score );
			// Three more turns use the last 9 cards. Of the 15 turned before, 5 went home, so 19
			// wait on the waste, and the stock shows its refresh image instead of deckCard.
			for( int i = 0; i < 3; i++ ) {
				Turn();
			}
			Assert.Equal( new[] { 0, 19 }, new[] { data.deck.getSize(), board.wasteCards.uiCards.Count } );
			Assert.True( board.uiDeck.refresh.gameObject.activeSelf );
			Assert.False( board.uiDeck.deckCard.gameObject.activeSelf );

			// Turning the empty stock takes all 19 cards back and costs 50, so 55 becomes 5.
			Turn();
			Assert.Equal( new[] { 19, 0, 5 }, new[] { data.deck.getSize(), board.wasteCards.uiCards.Count, data.score } );
			Assert.True( board.uiDeck.deckCard.gameObject.activeSelf );
			// Six draw-3 turns use 18 of the 19 cards; the next turn takes the one left, and the
			// waste holds 19 again.
			for( int i = 0; i < 6; i++ ) {
				Turn();
			}
			Assert.Equal( 1, data.deck.getSize() );
			Turn();
			Assert.Equal( new[] { 0, 19 }, new[] { data.deck.getSize(), board.wasteCards.uiCards.Count } );
		}

		[Fact]
		public void UndoReversesTheTurnAndTheMovesAtFifteenEach() {
			Game.Deal( moves );
			Tap( piles[0] );
			Tap( piles[1] );
			Tap( piles[3] );
			Turn();
			// The taps score 15, 25, 30, and the turn brings the moves to 4.
			Assert.Equal( new[] { 30, 4 }, new[] { data.score, data.moves } );

			// Each undo costs 15 and counts as a move. Undoing the turn puts the 7h back as the
			// stock's first card, takes the score from 30 to 15 and the moves to 5.
			board.bottomPanel.undo();
			Wait();
			Assert.Empty( board.wasteCards.uiCards );
			Assert.Equal( 24, data.deck.getSize() );
			Assert.Equal( "7h", data.deck.cards[0].cardString() );
			Assert.Equal( new[] { 15, 5 }, new[] { data.score, data.moves } );

			// Undoing the 8s move turns the Qd face down again and takes the score from 15 to 0.
			board.bottomPanel.undo();
			Wait();
			Assert.Equal( new[] { "8s", "Qd?" }, new[] { Top( piles[3] ), Top( piles[3], 1 ) } );
			Assert.Equal( "9h", Top( piles[4] ) );
			Assert.Equal( new[] { 0, 6 }, new[] { data.score, data.moves } );

			// Off the foundation, with the score held at zero.
			board.bottomPanel.undo();
			Wait();
			// The Kh goes face down again and the foundation keeps only the Ac.
			Assert.Equal( new[] { "2c", "Kh?" }, new[] { Top( piles[1] ), Top( piles[1], 1 ) } );
			Assert.Single( board.foundationCards[0].uiCards );
			Assert.Equal( new[] { 0, 7 }, new[] { data.score, data.moves } );
			Assert.Equal( Text( "TEXT_SCORE", 0 ), board.bottomPanel.score.text );
		}

		static string[] Hints() {
			// Lists each hint as the card, ">" and the target pile's name, such as Foundation0 or
			// Tableau2, in the order the game found them.
			return data.hintMoves.ConvertAll( h => h.uiCard.card.cardString() + ">" + h.toCollection.name ).ToArray();
		}

		[Fact]
		public void HintShowsTheLegalMovesOrNoHintsForTwoSeconds() {
			Game.Deal( moves );
			board.bottomPanel.OnHint();
			// On moves: the Ac home, the 2c onto the 3h, the 8s onto the 9h, and the 9h carrying
			// the 8s onto the Tc. Only the first is shown as a hint card, while a shield blocks
			// the card layer.
			Assert.Equal( new[] { "Ac>Foundation0", "2c>Tableau2", "8s>Tableau4", "9h>Tableau5" }, Hints() );
			Assert.True( board.cardLayerShield.activeSelf );
			Assert.Single( data.hintCards );
			Assert.Equal( "Ac", data.hintCards[0].card.cardString() );
			// The hint ends by itself within 10 seconds. It clears the shield and the hint cards
			// without moving a card or counting a move.
			Assert.True( Host.RunUntil( () => !data.showHints, 10f ) );
			Assert.False( board.cardLayerShield.activeSelf );
			Assert.Empty( data.hintCards );
			Assert.Equal( "Ac", Top( piles[0] ) );
			Assert.Equal( 0, data.moves );

			// Every top card black: nothing fits anywhere.
			Game.Deal( Layout( new[] { "Ks", "--Qs", "----Js", "------Ts", "--------9s", "----------8s", "------------7s" } ) );
			board.bottomPanel.OnHint();
			Assert.Empty( data.hintMoves );
			Assert.True( board.bottomPanel.hintText.gameObject.activeSelf );
			Assert.False( board.bottomPanel.score.gameObject.activeSelf );
			// With no move, the hint text replaces the score for between 1.9 and 2.1 seconds; then
			// the score and moves show again.
			Host.RunFor( 1.9f );
			Assert.True( board.bottomPanel.hintText.gameObject.activeSelf );
			Host.RunFor( 0.2f );
			Assert.False( board.bottomPanel.hintText.gameObject.activeSelf );
			Assert.True( board.bottomPanel.score.gameObject.activeSelf );
			Assert.True( board.bottomPanel.moves.gameObject.activeSelf );
		}

		[Fact]
		public void AutoCompleteFinishesAndTheWinPaysBonusCoinsAndStats() {
			Game.Deal( Game.easyWin, 1 );
			// Coins, daily wins, the achievement count and the draw-1 stats carry over between
			// tests in the shared game, so they are read first and the checks compare against
			// them.
			int coins = UserState.coins, wonToday = UserState.wonToday, won = AchievementState.getWon( "1card" );
			GameStats stats = SolitaireStats.game1Card;
			int gamesWon = stats.gamesWon, bestScore = stats.bestScore, leastMoves = stats.leastMoves;
			float bestTime = stats.bestTime;

			PlayStockHome( 24 );
			// With only the stock played, the auto-complete panel is still hidden; it shows once
			// only the kings remain.
			Assert.False( board.bottomPanel.autoPanel.activeSelf );
			// The kings are the last cards turned up.
			PlayTableauHome( false );
			Assert.True( board.bottomPanel.autoPanel.activeSelf );

			board.bottomPanel.autoComplete();
			// The win must come within 20 seconds of loop time.
			Assert.True( Host.RunUntil( () => data.wonLastGame, 20f ), "no win" );
			Assert.All( board.foundationCards, f => Assert.Equal( 13, f.uiCards.Count ) );
			Assert.False( board.bottomPanel.autoPanel.activeSelf );
			Assert.True( board.bottomPanel.skipAnimPanel.activeSelf );
			// 4 aces at 15, 48 cards at 10, then the time bonus.
			Assert.Equal( 540, data.points );
			// The time bonus divides scoreBonus by the whole seconds played, but never by less
			// than minTime.
			Assert.Equal( data.scoreBonus / Mathf.Max( (int)data.time, data.minTime ), data.timeBonus );
			Assert.Equal( 540 + data.timeBonus, data.score );
			// The win pays winReward, multiplied by dailyBonusMultiplier while this win is within
			// the day's first numDailyBonus wins.
			int reward = CoinRewardsConfig.winReward * ( wonToday + 1 <= CoinRewardsConfig.numDailyBonus ? CoinRewardsConfig.dailyBonusMultiplier : 1 );
			Assert.Equal( reward, UserState.coins - coins );
			Assert.Equal( wonToday + 1, UserState.wonToday );
			Assert.Equal( gamesWon + 1, stats.gamesWon );
			// Best score keeps the larger value; least moves and best time keep the smaller, where
			// 0 marks a stat not set yet.
			Assert.Equal( Mathf.Max( bestScore, data.score ), stats.bestScore );
			Assert.Equal( leastMoves == 0 ? data.moves : Mathf.Min( leastMoves, data.moves ), stats.leastMoves );
			Assert.Equal( bestTime == 0f ? data.time : Mathf.Min( bestTime, data.time ), stats.bestTime );
			Assert.Equal( won + 1, AchievementState.getWon( "1card" ) );

			// Skipping the animation and running 6 seconds brings up the winning panel, with
			// totals written with thousands separators by "n0".
			board.bottomPanel.OnSkipAnim();
			Host.RunFor( 6f );
			Assert.True( board.winningPanel.gameObject.activeSelf );
			Assert.Equal( Text( "TEXT_WIN_POINTS", 540 ), board.winningPanel.points.text );
			Assert.Equal( Text( "TEXT_WIN_TIME", data.timeBonus.ToString( "n0" ) ), board.winningPanel.time.text );
			Assert.Equal( Text( "TEXT_WIN_TOTAL", data.score.ToString( "n0" ) ), board.winningPanel.total.text );
			Assert.Equal( reward.ToString(), board.winningPanel.coinsScore.text );
			board.winningPanel.close();
		}

		static string Board() {
			// Writes the whole game as one string: each tableau pile with v or h for face up or
			// down, then the waste, the four foundations, the stock's deck string, score, moves
			// and undo-history size. One assertion can then compare a restored game.
			StringBuilder s = new StringBuilder();
			foreach( UICardCollection pile in board.tableauCards ) {
				pile.uiCards.ForEach( c => s.Append( c.card.cardString() + ( c.card.visible ? "v" : "h" ) ) );
				s.Append( "|" );
			}
			board.wasteCards.uiCards.ForEach( c => s.Append( c.card.cardString() ) );
			foreach( UICardCollection pile in board.foundationCards ) {
				s.Append( "|" );
				pile.uiCards.ForEach( c => s.Append( c.card.cardString() ) );
			}
			return s + "|" + data.deck.getDeckString() + "|" + data.score + "|" + data.moves + "|" + data.history.Count;
		}

		static int SavedMoves() {
			// Reads the moves field of the game state saved in PlayerPrefs, or −1 when the field
			// is absent.
			return gs.data.JSON.Parse<Dictionary<string, object>>( PlayerPrefs.GetString( "gameState" ) ).Opt( "moves", -1 );
		}

		[Fact]
		public void EveryMoveSavesAndTheNextStartLaysTheGameBack() {
			Game.Deal( moves );
			Tap( piles[0] );
			// A save follows each move, the stock turn included.
			Assert.Equal( 1, SavedMoves() );
			Tap( piles[3] );
			Assert.Equal( 2, SavedMoves() );
			Turn();
			Assert.Equal( 3, SavedMoves() );
			string before = Board();

			// The next start finds an empty board and the saved game, which it lays back as a game
			// already begun, even with a deal that no move has begun (isNewGame) before it.
			int played = UserState.gamesPlayed;
			main.clear();
			Assert.All( piles, p => Assert.Empty( p.uiCards ) );
			main.gameData.isNewGame = true;
			main.gameBoardShown();
			Game.Settle();
			Assert.Equal( before, Board() );
			// Restoring does not count as a played game. The score text shows the saved 20: 15 for
			// the Ac and 5 for the 8s move.
			Assert.Equal( played, UserState.gamesPlayed );
			Assert.False( main.gameData.isNewGame );
			Assert.All( piles, p => Assert.All( p.uiCards, c => Assert.True( c.gameObject.activeInHierarchy ) ) );
			Assert.Equal( Text( "TEXT_SCORE", 20 ), board.bottomPanel.score.text );

			// Its undo history is back too.
			board.bottomPanel.undo();
			// Two undos reverse the turn and then the 8s move, just as they would have before the
			// restart.
			Wait();
			board.bottomPanel.undo();
			Wait();
			Assert.Equal( new[] { "8s", "Qd?" }, new[] { Top( piles[3] ), Top( piles[3], 1 ) } );
			Assert.Empty( board.wasteCards.uiCards );
		}

		[Fact]
		public void VegasOpensAtMinus52PaysAboveItsBaseOnQuitAndCumulativeCarriesOn() {
			int cumulative = SolitaireStats.vegasCumulativeScore;
			try {
				DealVegas( Game.easyWin, 1 );
				Assert.Equal( -52, data.score );
				Assert.Equal( Text( "TEXT_SCORE", -52 ), board.bottomPanel.score.text );
				Assert.Equal( "1cardvegas", data.gameType );
				PlayStockHome( 12 );
				// Vegas opens at −52 and pays 5 for each card home, so 12 cards bring the score to
				// 8.
				Assert.Equal( 8, data.score );

				// A gain of 60 is 8 above the base of 52: two steps of 5, rounded up.
				int coins = UserState.coins;
				// In Vegas, cancel opens the quit panel. Quitting pays coins, ends play and shows
				// the winning panel with the game's score.
				board.bottomPanel.cancel();
				Assert.True( board.quitGamePanel.gameObject.activeSelf );
				board.quitGamePanel.OnQuitGame();
				Game.Step();
				Assert.False( board.quitGamePanel.gameObject.activeSelf );
				Assert.Equal( 2 * CoinRewardsConfig.vegasReward, UserState.coins - coins );
				Assert.False( data.isPlaying );
				Assert.True( board.winningPanel.gameObject.activeSelf );
				Host.RunFor( 4f );
				Assert.Equal( Text( "TEXT_WIN_TOTAL", 8 ), board.winningPanel.total.text );
				board.winningPanel.close();

				// Cumulative: the running total opens the game and takes what it makes.
				SolitairePrefs.vegasCumulative = true;
				DealVegas( Game.easyWin, 1 );
				Assert.Equal( "vegasCumulative", data.gameType );
				// Cumulative opens at the stored total less 52 and writes each change back. One
				// card home leaves cumulative − 47 stored, and the next deal opens from that at
				// cumulative − 99.
				Assert.Equal( cumulative - 52, data.score );
				PlayStockHome( 1 );
				Assert.Equal( cumulative - 47, SolitaireStats.vegasCumulativeScore );
				DealVegas( Game.easyWin, 1 );
				Assert.Equal( cumulative - 99, data.score );
				Assert.Equal( cumulative - 99, SolitaireStats.vegasCumulativeScore );
			} finally {
				// Standard scoring and the stored total go back whatever failed.
				Standard();
				SolitaireStats.vegasCumulativeScore = cumulative;
			}
		}

		// The rules the jobs rest on.

		[Fact]
		public void VegasPaysFiveAFoundationCardAndChargesOnlyForTakingOneBack() {
			try {
				DealVegas( moves, 1 );
				List<int> scores = new List<int>();
				Tap( piles[0] );
				scores.Add( data.score );
				Tap( piles[1] );
				scores.Add( data.score );
				Tap( piles[3] );
				scores.Add( data.score );
				Turn();
				Tap( board.wasteCards );
				scores.Add( data.score );
				// The 2c comes off the foundation onto the 3h.
				Tap( board.foundationCards[0] );
				Assert.Equal( "2c", Top( piles[2] ) );
				scores.Add( data.score );
				for( int i = 0; i < 5; i++ ) {
					board.bottomPanel.undo();
					Wait();
					scores.Add( data.score );
				}
				Assert.Equal( "2c", Top( piles[1] ) );
				// The Ac and 2c home pay 5 each (−47, −42). The 8s move, the turn and the 7h onto
				// the 8s pay nothing, and the 2c off the foundation costs 5 (−47). Undoing that
				// return, the 7h, the turn and the 8s changes nothing; undoing the 2c's trip home
				// takes its 5 back (−52).
				Assert.Equal( new[] { -47, -42, -42, -42, -47, -47, -47, -47, -47, -52 }, scores );
			} finally {
				Standard();
			}
		}

		[Fact]
		public void VegasStockStopsAtItsRedealLimit() {
			try {
				// Draw 1: one pass, no redeal.
				DealVegas( moves, 1 );
				// Draw 1 gets one pass: 24 turns empty the stock and the image switches to
				// noTurnsLeft. The 25th turn does nothing and is not counted, so moves stay at 24.
				for( int i = 0; i < 24; i++ ) {
					Turn();
				}
				Assert.Same( ThemeLoader.instance.curTheme.noTurnsLeft, board.uiDeck.refresh.sprite );
				Turn();
				Assert.Equal( new[] { 0, 24, 24 }, new[] { data.deck.getSize(), board.wasteCards.uiCards.Count, data.moves } );

				// Draw 3: two redeals, free.
				DealVegas( moves, 3 );
				// Draw 3: each pass is 8 turns of 3 cards. The turn after each of the first two
				// passes takes the waste back under the refresh image; after the third, the turn
				// does nothing.
				for( int pass = 0; pass < 3; pass++ ) {
					for( int i = 0; i < 8; i++ ) {
						Turn();
					}
					Assert.Same( pass < 2 ? ThemeLoader.instance.curTheme.refresh : ThemeLoader.instance.curTheme.noTurnsLeft, board.uiDeck.refresh.sprite );
					Turn();
				}
				// The score stays at −52, and the moves are 24 turns plus 2 redeals, 26.
				Assert.Equal( new[] { 0, 24, -52, 26 }, new[] { data.deck.getSize(), board.wasteCards.uiCards.Count, data.score, data.moves } );
			} finally {
				Standard();
			}
		}

		[Fact]
		public void VegasWinPaysEveryStepAboveTheBaseRoundedUp() {
			try {
				DealVegas( Game.easyWin, 1 );
				int coins = UserState.coins;
				PlayStockHome( 24 );
				// The kings are tapped home too, so the last tap wins without auto-complete.
				PlayTableauHome( true );
				Assert.True( Host.RunUntil( () => data.wonLastGame, 10f ), "no win" );
				// 52 cards at 5: a gain of 260, 208 above the base, 41.6 steps paid as 42.
				Assert.Equal( new[] { 208, 0 }, new[] { data.score, data.timeBonus } );
				Assert.Equal( 42 * CoinRewardsConfig.vegasReward, UserState.coins - coins );
				main.skipWinAnim();
				Host.RunFor( 4f );
				Assert.True( board.winningPanel.gameObject.activeSelf );
				board.winningPanel.close();
			} finally {
				Standard();
			}
		}

		[Fact]
		public void PilesTakeCardsByTheirRules() {
			Game.Deal( moves );
			UICardCollection foundation = board.foundationCards[1], tableau = piles[4];
			// No foundation has a card after this deal; foundationCards[1] takes the Ah but not
			// the 2h.
			Assert.True( foundation.canAdd( new Card( 'A', 'h' ) ) );
			Assert.False( foundation.canAdd( new Card( '2', 'h' ) ) );
			// On the 9h: a black 8 only.
			Assert.True( tableau.canAdd( new Card( '8', 's' ) ) );
			Assert.True( tableau.canAdd( new Card( '8', 'c' ) ) );
			Assert.False( tableau.canAdd( new Card( '8', 'd' ) ) );
			Assert.False( tableau.canAdd( new Card( '7', 's' ) ) );
			Assert.False( tableau.canAdd( new Card( 'T', 's' ) ) );
			// Empty: a king only; on the ace: the same suit one up.
			Tap( piles[0] );
			Assert.True( piles[0].canAdd( new Card( 'K', 'd' ) ) );
			Assert.False( piles[0].canAdd( new Card( 'Q', 'd' ) ) );
			foundation = board.foundationCards[0];
			Assert.True( foundation.canAdd( new Card( '2', 'c' ) ) );
			Assert.False( foundation.canAdd( new Card( '2', 's' ) ) );
			Assert.False( foundation.canAdd( new Card( '3', 'c' ) ) );
		}

		[Fact]
		public void HintsOfferTheWasteTopAndAStackFromItsLowestFaceUpCard() {
			Game.Deal( moves );
			Tap( piles[0] );
			Tap( piles[3] );
			Turn();
			// The waste's 7h comes first, onto the 8s, then the 2c home or onto the 3h. The 9h,
			// the lowest face-up card of pile 4, is offered with the 8s on it, onto the Tc.
			Assert.Equal( new[] { "7h>Tableau4", "2c>Foundation0", "2c>Tableau2", "9h>Tableau5" }, Hints() );
		}
	}
}
