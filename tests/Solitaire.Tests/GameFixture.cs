using System;
using System.Collections.Generic;
using System.IO;
using com.velvovik.solitaire;
using com.velvovik.solitaire.data.state;
using com.velvovik.solitaire.ui;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace Solitaire.Tests {
	// One started game per test run (SolitaireClient initialises once per process): every test
	// class in the "game" collection shares it and sets its own case up through the game's calls.
	[CollectionDefinition( "game" )]
	public class GameCollection : ICollectionFixture<GameFixture> {}

	public class GameFixture {
		public readonly string dataPath = Path.Combine( Path.GetTempPath(), "solitaire-tests-" + Guid.NewGuid().ToString( "N" ) );

		// What the first start showed, before any test played: read by the start and tutorial tests.
		public readonly bool loadingShownAtStart;
		public readonly bool loadingShownAfterDeal;
		public readonly string themeAfterStart;
		public readonly int[] pileCounts = new int[7];
		public readonly int[] pileFaceUp = new int[7];
		public readonly bool[] pileTopUp = new bool[7];
		public readonly int stockAfterDeal;
		public readonly List<string> tutorialTexts = new List<string>();
		// The pointer's scale as each step that the click opens starts.
		public readonly List<Vector3> pointerScales = new List<Vector3>();

		public GameFixture() {
			Scene.Build( dataPath );
			loadingShownAtStart = Scene.game.loading.activeSelf;
			Game.WaitDeal();
			loadingShownAfterDeal = Scene.game.loading.activeSelf;
			themeAfterStart = ThemeLoader.instance.curTheme.name;
			for( int i = 0; i < 7; i++ ) {
				List<UICard> cards = Scene.board.tableauCards[i].uiCards;
				pileCounts[i] = cards.Count;
				pileFaceUp[i] = cards.FindAll( c => c.card.visible ).Count;
				pileTopUp[i] = cards.Count > 0 && cards[cards.Count - 1].card.visible;
			}
			stockAfterDeal = Scene.game.gameData.deck.getSize();
			// The first-screen tutorial steps, clicked through as a player would.
			while( Scene.tutorial.gameObject.activeSelf && tutorialTexts.Count < 10 ) {
				tutorialTexts.Add( Scene.tutorial.bubbleText.text );
				Scene.tutorial.OnClick();
				if( Scene.tutorial.gameObject.activeSelf ) {
					pointerScales.Add( Scene.tutorial.pointer.transform.localScale );
				}
				Game.Step();
			}
			Game.CloseAll();
		}
	}

	// Drives the shared game as the host would.
	public static class Game {
		public static MainGame main { get { return Scene.game; } }
		public static UIGameBoard board { get { return Scene.board; } }

		public static void Step( int frames = 1 ) {
			Host.Step( frames );
		}

		// Runs the loop until the deal and card moves are done and their tweens have settled.
		public static void Settle() {
			Assert.True( Host.RunUntil( () => !main.gameData.isDealing && UICard.canClick, 60f ), "the game did not settle" );
			Host.RunFor( 1.5f );
		}

		// Closes what a test may have left open, so the next one starts on the plain board.
		public static void CloseAll() {
			if( board.removeAdsPanel.panel.activeSelf ) {
				board.removeAdsPanel.Close();
			}
			Step( 2 );
		}

		// A deck won by play alone: the stock holds the aces to sixes, suit by suit, and each
		// tableau pile holds higher cards of one or two suits, the lowest on top.
		public const string easyWin =
			"7h8c9dKdKcKhKs" + "7c8dQdQcQhQs" + "7dJdJcJhJs" + "TdTcThTs" + "9c9h9s" + "8h8s" + "7s" +
			"As2s3s4s5s6s" + "Ah2h3h4h5h6h" + "Ac2c3c4c5c6c" + "Ad2d3d4d5d6d";

		// Deals a known deck in standard scoring with the given draw, and waits for the deal
		// (which follows an interstitial's close when one shows first).
		public static void Deal( string deck, int draw = 1 ) {
			SolitairePrefs.cardsTurned = draw;
			SolitairePrefs.scoringMode = SCORING.STANDARD;
			main.newGame( deck, true );
			WaitDeal();
		}

		public static void WaitDeal() {
			Assert.True( Host.RunUntil( () => board.tableauCards[6].uiCards.Count == 7 && !main.gameData.isDealing, 60f ), "no deal" );
			Settle();
		}

		// Taps the top card of the given pile, as the player does.
		public static void Tap( UICardCollection pile ) {
			pile.uiCards[pile.uiCards.Count - 1].OnClicked();
			Settle();
		}

		// Plays easyWin in draw 1 to its end: the last tap wins the game.
		public static void PlayEasyWin() {
			PlayEasyWinToLastCard();
			Tap( board.tableauCards[6] );
		}

		// Plays easyWin in draw 1 up to its last card: every stock card goes home from the
		// waste, then the tableau's cards, leaving the king of spades.
		public static void PlayEasyWinToLastCard() {
			for( int i = 0; i < 24; i++ ) {
				board.uiDeck.OnClicked();
				Settle();
				Tap( board.wasteCards );
			}
			UICardCollection[] piles = board.tableauCards;
			while( true ) {
				int left = 0;
				foreach( UICardCollection pile in piles ) {
					left += pile.uiCards.Count;
				}
				if( left == 1 ) {
					break;
				}
				UICardCollection next = System.Array.Find( piles, p => p.uiCards.Count > 0 && ( p != piles[6] || p.uiCards.Count > 1 ) );
				Tap( next );
			}
		}
	}
}
