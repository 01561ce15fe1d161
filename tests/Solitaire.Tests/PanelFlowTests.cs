/*
 * Drives the game's quit, winning, rate-us, rules, coin-store and remove-ads panels through their
 * own handlers, then checks the board, the coins, the stored user state and the recorded URLs, ads
 * and web loads. Every test joins the "game" collection, so all of them share one live board and
 * run one at a time. Each test ends by closing what it opened or by dealing a plain standard game
 * through plainGame. Global flags such as showAds, hasRateUs and testPaid are put back in finally
 * blocks, because the next test starts from whatever state remains. After a handler call the
 * helpers step frames or run seconds, so that panel transitions and coroutines finish before
 * anything is asserted.
 */
using System.Collections.Generic;
using System.IO;
using com.velvovik.solitaire;
using com.velvovik.solitaire.data;
using com.velvovik.solitaire.data.state;
using com.velvovik.solitaire.ui;
using com.velvovik.solitaire.utils;
using QuameVio.PandaPop.GS2;
using Soomla.Store;
using UnityEngine;
using Xunit;

namespace Solitaire.Tests {
	// Issue 10's jobs 8 to 14: quitting a game or the app, the winning panel, rate us, the rules,
	// the coin store and the remove-ads offer with restore purchases.
	[Collection( "game" )]
	public class PanelFlowTests {
		/// <summary>
		/// The fixture parameter only makes xUnit hand over the shared collection fixture, which
		/// has the board up; nothing is kept from it.
		/// </summary>
		public PanelFlowTests( GameFixture fixture ) {
		}

		/// <summary>
		/// These are read on each use, so they follow whatever instances Game holds at the time.
		/// </summary>
		static MainGame main { get { return Game.main; } }
		static UIGameBoard board { get { return Game.board; } }

		/// <summary>
		/// Expected texts go through the dictionary, so the assertions follow the current language
		/// instead of fixed English.
		/// </summary>
		static string key( string k ) {
			return GameDictionary.instance.getKey( k );
		}

		// Starts today's daily challenge as its panel's play button does for the day's first play.
		static void dealChallenge() {
			// The challenge's own deck and type are passed in, so gameData treats the game as a
			// challenge; WaitDeal returns only once the deal has finished, so later taps land on
			// dealt cards.
			main.newGame( DailyChallengeState.deck, false, DailyChallengeState.type );
			Game.WaitDeal();
		}

		// easyWin in Vegas scoring, its 24 stock cards played home: 120 points over the -52 stake.
		static void dealVegasAndPlayStock() {
			// Both prefs are set before newGame, because the deal reads them to pick Vegas scoring
			// and single-card turns.
			SolitairePrefs.scoringMode = SCORING.VEGAS;
			SolitairePrefs.cardsTurned = 1;
			main.newGame( Game.easyWin, true );
			Game.WaitDeal();
			// Each round turns one stock card and taps it on the waste to play it home; 24 rounds
			// empty the stock, and 24 times 5 gives the 120 points.
			for( int i = 0; i < 24; i++ ) {
				board.uiDeck.OnClicked();
				// Settle lets the turn animation end, so that the tap finds the new card on top of
				// the waste.
				Game.Settle();
				Game.Tap( board.wasteCards );
			}
		}

		// Wins easyWin and runs the results sequence until its close button shows.
		static void win() {
			Game.Deal( Game.easyWin );
			Game.PlayEasyWin();
			// The animation is skipped to shorten the wait, and either of the panel's two close
			// buttons counts as ready; the extra second lets the rest of the sequence settle.
			main.skipWinAnim();
			Assert.True( Host.RunUntil( () => board.winningPanel.closeBtn.gameObject.activeInHierarchy || board.winningPanel.closeWideBtn.gameObject.activeInHierarchy, 30f ), "no close button" );
			Host.RunFor( 1f );
		}

		// Back to a plain standard game, as the fixture left it.
		static void plainGame() {
			// A test that ends on the new-game panel closes it first, so the next deal doesn't
			// start under an open panel.
			if( board.newGamePanel.gameObject.activeSelf ) {
				board.newGamePanel.onClose();
			}
			Game.Deal( Game.easyWin );
		}

		[Fact]
		public void QuitInAChallengeRetiresItForTheNewGamePanel() {
			dealChallenge();
			// In a challenge, cancel opens the quit panel with the challenge title instead of
			// going straight to a new game.
			board.bottomPanel.cancel();
			Game.Step();
			Assert.True( board.quitGamePanel.gameObject.activeSelf );
			Assert.Equal( key( "TEXT_QUIT_CHALLENGE" ), board.quitGamePanel.title.text );
			board.quitGamePanel.OnQuitGame();
			// Two steps give the quit time to close its panel and open the new-game panel before
			// the checks run.
			Game.Step( 2 );
			Assert.False( board.quitGamePanel.gameObject.activeSelf );
			Assert.False( main.gameData.isPlaying );
			// The last tableau column is emptied only when the board is cleared, so an empty
			// column shows the challenge's cards were taken away.
			Assert.Empty( board.tableauCards[6].uiCards );
			Assert.True( board.newGamePanel.gameObject.activeSelf );
			plainGame();
		}

		[Fact]
		public void QuitInVegasPaysTheGameOver() {
			dealVegasAndPlayStock();
			// The balance is read after the stock has been played, so the later difference counts
			// only the game-over payout.
			int coins = UserState.coins;
			board.bottomPanel.cancel();
			Game.Step();
			Assert.Equal( key( "TEXT_QUIT_VEGAS" ), board.quitGamePanel.title.text );
			// In Vegas the panel's "no" button reads as continue.
			Assert.Equal( key( "TEXT_QUIT_CONTINUE" ), board.quitGamePanel.no.text );
			board.quitGamePanel.OnQuitGame();
			// The game-over sequence runs on real time, so five seconds pass rather than a fixed
			// count of frames.
			Host.RunFor( 5f );
			Assert.False( main.gameData.isPlaying );
			Assert.True( board.winningPanel.gameObject.activeSelf );
			// A coin for each 5 points gained over 52: ceil( ( 120 - 52 ) / 5 ) = 14.
			Assert.Equal( coins + 14, UserState.coins );
			// The total shows the net score: 120 gained minus the 52 stake gives 68.
			Assert.Equal( key( "TEXT_WIN_TOTAL" ) + " 68", board.winningPanel.total.text );
			Assert.Equal( "14", board.winningPanel.coinsScore.text );
			board.winningPanel.close();
			plainGame();
		}

		// Turns a card in the challenge dealt, then quits it with retry, and waits for the new deal.
		static void turnAndRetry() {
			// One turned card drops the stock from 24 to 23, so seeing 24 and zero moves after the
			// retry proves a fresh deal and not the old game.
			board.uiDeck.OnClicked();
			Game.Settle();
			Assert.Equal( 23, main.gameData.deck.getSize() );
			board.bottomPanel.cancel();
			Game.Step();
			board.quitGamePanel.OnRetry();
			// The retry may first play a video, so the test waits up to ten seconds for dealing to
			// begin.
			Assert.True( Host.RunUntil( () => main.gameData.isDealing, 10f ), "no new deal" );
			Game.WaitDeal();
			Assert.False( board.quitGamePanel.gameObject.activeSelf );
			Assert.True( main.gameData.isChallengeGame );
			Assert.Equal( 24, main.gameData.deck.getSize() );
			Assert.Equal( 0, main.gameData.moves );
		}

		[Fact]
		public void RetryInAChallengeDealsItAgainAfterAVideo() {
			// Counting before the deal means only ads shown during this test are compared.
			int videos = MoPub.shownAds.Count;
			dealChallenge();
			turnAndRetry();
			Assert.Equal( DailyChallengeState.deck, main.gameData.lastDeck );
			// Today's first play has been counted, so the retry goes through the replay video.
			Assert.Equal( videos + 1, MoPub.shownAds.Count );
			plainGame();
		}

		// With ads off the retry deals at once: the daily deck, or a theme challenge's own.
		[Fact]
		public void RetryWithAdsOffDealsTheSameChallengeWithoutAVideo() {
			int videos = MoPub.shownAds.Count;
			GameData data = main.gameData;
			try {
				// Ads are off for the whole test and switched back on in finally, because other
				// tests expect ads.
				UserState.showAds = false;
				// The night theme's first challenge, set up as UIThemeChallenge.startThemeChallenge does.
				data.themeChallengeDeck = nightChallenge;
				data.themeChallengeType = "1card";
				data.themeChallengeTheme = 1;
				data.themeChallengeID = 0;
				// lastDeck equal to nightChallenge after the retry shows that the retry dealt the
				// theme deck from these fields.
				main.newGame( nightChallenge, false, "1card", true, 1, 0 );
				Game.WaitDeal();
				turnAndRetry();
				Assert.True( data.isThemeChallengeGame );
				Assert.Equal( nightChallenge, data.lastDeck );
				// A daily challenge after the theme one must clear the theme flag, and its retry
				// must deal the daily deck.
				dealChallenge();
				turnAndRetry();
				Assert.False( data.isThemeChallengeGame );
				Assert.Equal( DailyChallengeState.deck, data.lastDeck );
			} finally {
				UserState.showAds = true;
			}
			// An unchanged count shows that neither retry played a video while ads were off.
			Assert.Equal( videos, MoPub.shownAds.Count );
			plainGame();
		}

		/// <summary>
		/// This is the theme challenge's deck, which the retry must deal again unchanged.
		/// </summary>
		const string nightChallenge = "4dQsJs6sQhJh8c9cAdKc9sKh7h4h5s8h4c2d3dQdJc3c3sAcTcKdJd7s6hTsQc8d2hTdAh6dKs7c2c2s7d9d9h5h5c6c3h5d4sAsTh8s";

		[Fact]
		public void ContinueKeepsTheVegasGame() {
			dealVegasAndPlayStock();
			int coins = UserState.coins;
			board.bottomPanel.cancel();
			Game.Step();
			// OnClose is the continue choice: the panel shuts and the game goes on.
			board.quitGamePanel.OnClose();
			Game.Step( 2 );
			Assert.False( board.quitGamePanel.gameObject.activeSelf );
			Assert.True( main.gameData.isPlaying );
			// The score is still the 68 earned from the stock, and no coins are paid, so
			// continuing neither ends nor scores the game.
			Assert.Equal( 68, main.gameData.score );
			Assert.Equal( coins, UserState.coins );
			plainGame();
		}

		[Fact]
		public void EscapeOnTheBoardAsksAndQuitEndsTheLoop() {
			// Nothing may be open at the start, or Escape would close that panel instead; on
			// failure the message describes the scene.
			Assert.False( board.UIShowing(), Example.Scene.Describe() );
			// Back with the settings open closes them, and only them.
			board.bottomPanel.showSettings();
			Game.Step();
			// With settings open, the first Escape only closes them.
			Host.PressKey( KeyCode.Escape );
			Game.Step();
			Assert.False( board.settingsPanel.gameObject.activeSelf );
			Assert.False( board.quitAppPanel.gameObject.activeSelf );
			// With nothing open, Escape asks whether to quit the app.
			Host.PressKey( KeyCode.Escape );
			Game.Step();
			Assert.True( board.quitAppPanel.gameObject.activeSelf );
			Assert.Equal( key( "TEXT_QUIT" ), board.quitAppPanel.quit.text );
			try {
				// Host.quit records the quit request; finally clears it, so no later test sees a
				// quit.
				board.quitAppPanel.OnQuit();
				Assert.True( Host.quit );
				Assert.False( board.quitAppPanel.gameObject.activeSelf );
			} finally {
				Host.quit = false;
			}
		}

		[Fact]
		public void EscapeAgainOrCloseKeepsPlaying() {
			// This test deals nothing, so it compares against the playing state it found.
			bool playing = main.gameData.isPlaying;
			Host.PressKey( KeyCode.Escape );
			Game.Step();
			// A second Escape while the quit dialog is up dismisses it.
			Host.PressKey( KeyCode.Escape );
			Game.Step();
			Assert.False( board.quitAppPanel.gameObject.activeSelf );
			Host.PressKey( KeyCode.Escape );
			Game.Step();
			// The close button dismisses the dialog the same way as Escape, without quitting.
			board.quitAppPanel.OnClose();
			Game.Step( 2 );
			Assert.False( board.quitAppPanel.gameObject.activeSelf );
			Assert.False( Host.quit );
			Assert.Equal( playing, main.gameData.isPlaying );
		}

		[Fact]
		public void WinShowsScoreTimeBonusAndCoinsThenTheNewGamePanel() {
			bool rated = UserState.hasRateUs;
			int coins = UserState.coins;
			try {
				// With the app already rated, closing the winning panel goes straight to the
				// new-game panel and doesn't ask for a rating.
				UserState.hasRateUs = true;
				win();
				UIWinningPanel panel = board.winningPanel;
				Assert.True( panel.gameObject.activeSelf );
				Assert.True( main.gameData.timeBonus > 0 );
				// "n0" groups digits and drops decimals in the current culture, the same format
				// the panel uses.
				Assert.Equal( key( "TEXT_WIN_POINTS" ) + " " + main.gameData.points.ToString( "n0" ), panel.points.text );
				Assert.Equal( key( "TEXT_WIN_TIME" ) + " " + main.gameData.timeBonus.ToString( "n0" ), panel.time.text );
				Assert.Equal( key( "TEXT_WIN_TOTAL" ) + " " + main.gameData.score.ToString( "n0" ), panel.total.text );
				Assert.True( UserState.coins > coins );
				// The coins line shows exactly what the win added to the balance.
				Assert.Equal( ( UserState.coins - coins ).ToString(), panel.coinsScore.text );
				Assert.Equal( key( "TEXT_PROFILE_COINS" ) + " " + UserState.coins.ToString( "n0" ), panel.coinBalance.text );
				panel.OnClose();
				Game.Step( 2 );
				Assert.False( panel.gameObject.activeSelf );
				Assert.False( board.rateUsPanel.gameObject.activeSelf );
				Assert.True( board.newGamePanel.gameObject.activeSelf );
			} finally {
				UserState.hasRateUs = rated;
			}
			plainGame();
		}

		[Fact]
		public void WinningCloseOffersRateUsAndRatingOpensTheStorePage() {
			bool rated = UserState.hasRateUs;
			// These three values decide the rate-us prompt; they are saved here and restored in
			// finally.
			int boxes = UserState.boxesOpened, shown = UserState.lastRateUs, urls = Application.openedURLs.Count;
			try {
				UserState.hasRateUs = false;
				// Two boxes, no earlier rating and a prompt long ago are the conditions under
				// which checkRateUs asks.
				UserState.boxesOpened = 2;
				UserState.lastRateUs = 0;
				win();
				board.winningPanel.OnClose();
				Game.Step( 2 );
				Assert.True( board.rateUsPanel.gameObject.activeSelf );
				Assert.False( board.newGamePanel.gameObject.activeSelf );
				// Showing the prompt stamps today's epoch day, which keeps it from asking again
				// within two days.
				Assert.Equal( DataUtils.ToEpochDays( System.DateTime.Now ), UserState.lastRateUs );
				board.rateUsPanel.OnRateUs();
				Game.Step( 2 );
				// Rating opens exactly one URL, the app's store page.
				Assert.Equal( urls + 1, Application.openedURLs.Count );
				Assert.Equal( "market://details?id=com.velvovik.solitairejam", Application.openedURLs[urls] );
				Assert.True( UserState.hasRateUs );
				Assert.False( board.rateUsPanel.gameObject.activeSelf );
				Assert.True( board.newGamePanel.gameObject.activeSelf );
			} finally {
				UserState.hasRateUs = rated;
				UserState.boxesOpened = boxes;
				UserState.lastRateUs = shown;
			}
			plainGame();
		}

		[Fact]
		public void RateUsCloseOnlyCloses() {
			int urls = Application.openedURLs.Count, shown = UserState.lastRateUs;
			bool rated = UserState.hasRateUs;
			// showRateUs opens the panel directly without checkRateUs; showing it stamps
			// lastRateUs, so the old value is put back right after.
			board.showRateUs();
			Game.Step();
			board.rateUsPanel.OnClose();
			Game.Step( 2 );
			UserState.lastRateUs = shown;
			Assert.False( board.rateUsPanel.gameObject.activeSelf );
			Assert.Equal( urls, Application.openedURLs.Count );
			Assert.Equal( rated, UserState.hasRateUs );
			// Closing the prompt leads on to the new-game panel, which is closed so the test ends
			// on the board.
			Assert.True( board.newGamePanel.gameObject.activeSelf );
			board.newGamePanel.onClose();
			Game.Step( 2 );
		}

		// Asked only once, after two mystery boxes, and not again within two days.
		[Fact]
		public void RateUsIsDueAfterTwoBoxesOnceAndNotWithinTwoDays() {
			bool rated = UserState.hasRateUs;
			int boxes = UserState.boxesOpened, shown = UserState.lastRateUs;
			int today = DataUtils.ToEpochDays( System.DateTime.Now );
			try {
				UserState.hasRateUs = false;
				UserState.boxesOpened = 2;
				// Two days ago is due and yesterday is not: if today is day 20000, 19998 asks and
				// 19999 does not.
				UserState.lastRateUs = today - 2;
				Assert.True( main.checkRateUs() );
				UserState.lastRateUs = today - 1;
				Assert.False( main.checkRateUs() );
				// Zero is far in the past, so here only the box count holds the prompt back.
				UserState.lastRateUs = 0;
				UserState.boxesOpened = 1;
				Assert.False( main.checkRateUs() );
				UserState.boxesOpened = 2;
				// Once the app is rated, checkRateUs stays false even when every other condition
				// is met.
				UserState.hasRateUs = true;
				Assert.False( main.checkRateUs() );
			} finally {
				UserState.hasRateUs = rated;
				UserState.boxesOpened = boxes;
				UserState.lastRateUs = shown;
			}
		}

		[Fact]
		public void RulesLoadTheBundledPageForTheLanguage() {
			board.bottomPanel.showSettings();
			Game.Step();
			// Opening the rules replaces the settings panel, and closing them brings settings
			// back.
			board.settingsPanel.showInfo();
			Game.Step( 2 );
			UIInfoPanel info = board.infoPanel;
			Assert.True( info.gameObject.activeSelf );
			Assert.False( board.settingsPanel.gameObject.activeSelf );
			Assert.Equal( "english", SolitairePrefs.language );
			// The bundled page is copied from streaming assets into persistent data, together with
			// its image, and the web view loads the copy.
			string page = Path.Combine( Application.persistentDataPath, "rules_en.html" );
			Assert.Equal( "file://" + page, info.webViewObject.loadedUrls[info.webViewObject.loadedUrls.Count - 1] );
			Assert.Equal( File.ReadAllText( Path.Combine( Application.streamingAssetsPath, "rules_en.html" ) ), File.ReadAllText( page ) );
			Assert.True( File.Exists( Path.Combine( Application.persistentDataPath, "rules_en.jpg" ) ) );
			Assert.True( info.webViewObject.visible );
			info.OnClose();
			Game.Step( 2 );
			Assert.False( info.gameObject.activeSelf );
			Assert.False( info.webViewObject.visible );
			Assert.True( board.settingsPanel.gameObject.activeSelf );
			board.settingsPanel.OnClose();
			Game.Step( 2 );
		}

		[Fact]
		public void RulesOfAnotherLanguageOrTheWebPageWhenNoneIsBundled() {
			string language = SolitairePrefs.language;
			// loadedUrls is one growing list, so its last entry is always the latest load.
			List<string> loaded = board.infoPanel.webViewObject.loadedUrls;
			try {
				SolitairePrefs.language = "french";
				board.infoPanel.open();
				Game.Step( 2 );
				Assert.Equal( "file://" + Path.Combine( Application.persistentDataPath, "rules_fr.html" ), loaded[loaded.Count - 1] );
				// No page is bundled for German, so the web view falls back to the English rules
				// page on the web.
				SolitairePrefs.language = "german";
				board.infoPanel.open();
				Game.Step( 2 );
				Assert.Equal( "http://www.solitaire-rules.example/solitaire-rules-en/", loaded[loaded.Count - 1] );
			} finally {
				SolitairePrefs.language = language;
			}
			// Both panels are closed here, so the board is left with nothing open.
			board.infoPanel.OnClose();
			board.settingsPanel.OnClose();
			Game.Step( 2 );
		}

		// Opens the coin store from the profile, as its coin button does.
		static UICoinStorePanel openCoinStore() {
			// The themes button opens the profile panel, and its coin button leads on to the
			// store.
			board.bottomPanel.showThemes();
			Game.Step();
			board.profilePanel.OnCoinStore();
			Game.Step( 2 );
			return board.coinStorePanel;
		}

		/// <summary>
		/// This closes the store back to the profile, and then the profile back to the board.
		/// </summary>
		static void closeCoinStore() {
			board.coinStorePanel.OnClose();
			Game.Step();
			board.profilePanel.OnClose();
			Game.Step( 2 );
		}

		[Fact]
		public void CoinStoreListsThePacksAndAnUnpaidBuyShowsTheError() {
			int coins = UserState.coins;
			UICoinStorePanel store = openCoinStore();
			Assert.True( store.gameObject.activeSelf );
			Assert.False( board.profilePanel.gameObject.activeSelf );
			List<string> prices = new List<string>();
			// There is one row per pack, in container order, so the prices also show the order of
			// the list.
			foreach( Transform row in store.container.transform ) {
				prices.Add( row.GetComponent<UIStoreItem>().tempPrice.text );
			}
			Assert.Equal( new[] { "$0.99", "$1.99", "$4.99", "$9.99" }, prices );
			Assert.Equal( coins.ToString( "n0" ), store.coins.text );
			// With testPaid off the purchase of the first pack fails, and the failure uses the
			// error dialog owned by the remove-ads panel.
			store.container.transform.GetChild( 0 ).GetComponent<UIStoreItem>().rewardBtn.onClick.Invoke();
			Game.Step( 2 );
			UIErrorDialog error = board.removeAdsPanel.errorDialog;
			Assert.True( error.gameObject.activeInHierarchy );
			Assert.Equal( key( "TEXT_STORE_ERROR_TITLE" ), error.title.text );
			Assert.Equal( coins, UserState.coins );
			Assert.Equal( coins.ToString( "n0" ), store.coins.text );
			error.OnClose();
			closeCoinStore();
			Assert.False( store.gameObject.activeSelf );
		}

		[Fact]
		public void PaidCoinPackAddsItsCoins() {
			int coins = UserState.coins;
			UICoinStorePanel store = openCoinStore();
			try {
				// testPaid makes store purchases succeed, and finally turns it off again even if
				// the buy throws.
				SoomlaStore.testPaid = true;
				store.container.transform.GetChild( 1 ).GetComponent<UIStoreItem>().rewardBtn.onClick.Invoke();
				Game.Step( 2 );
			} finally {
				SoomlaStore.testPaid = false;
			}
			// The second pack, at 1.99, adds 1200 coins, and ads stay on, so buying coins doesn't
			// remove the ads.
			Assert.Equal( coins + 1200, UserState.coins );
			Assert.Equal( UserState.coins.ToString( "n0" ), store.coins.text );
			Assert.False( board.removeAdsPanel.errorDialog.gameObject.activeSelf );
			Assert.True( UserState.showAds );
			closeCoinStore();
		}

		[Fact]
		public void RemoveAdsUnpaidShowsTheErrorAndAdsStayOn() {
			UIRemoveAds offer = board.removeAdsPanel;
			// Opening the offer stamps lastRemoveAds, so the old value is restored right after.
			int last = UserState.lastRemoveAds;
			offer.Open();
			Game.Step();
			UserState.lastRemoveAds = last;
			Assert.True( offer.panel.activeSelf );
			Assert.Equal( "$2.99", offer.textPrice.text );
			offer.buttonBuyNow.onClick.Invoke();
			// A shield covers the offer while the purchase is pending, and it goes away once the
			// purchase fails.
			Assert.True( offer.adShiled.activeSelf );
			Game.Step( 2 );
			Assert.False( offer.adShiled.activeSelf );
			Assert.True( offer.errorDialog.gameObject.activeSelf );
			Assert.Equal( key( "TEXT_STORE_ERROR_BODY" ), offer.errorDialog.body.text );
			Assert.True( UserState.showAds );
			Assert.True( offer.panel.activeSelf );
			offer.errorDialog.OnClose();
			// After a failure the offer stays open until its own close button is used.
			offer.buttonClose.onClick.Invoke();
			Game.Step();
			Assert.False( offer.panel.activeSelf );
		}

		[Fact]
		public void RestorePurchasesUnpaidShowsTheError() {
			board.bottomPanel.showSettings();
			Game.Step();
			UISettings settings = board.settingsPanel;
			settings.OnRestorePurchases();
			// Restore shows the same pending shield, which lifts when the failure comes back.
			Assert.True( settings.adShield.activeSelf );
			Game.Step( 2 );
			Assert.False( settings.adShield.activeSelf );
			Assert.True( settings.errorDialog.gameObject.activeInHierarchy );
			Assert.Equal( key( "TEXT_STORE_ERROR_TITLE" ), settings.errorDialog.title.text );
			Assert.True( UserState.showAds );
			settings.errorDialog.OnClose();
			settings.OnClose();
			Game.Step( 2 );
		}

		// Paid, the offer removes the ads and closes; restoring gives the removal back.
		[Fact]
		public void PaidRemoveAdsTurnsAdsOffAndRestoreGivesItBack() {
			UIRemoveAds offer = board.removeAdsPanel;
			// The first banner id is kept, so finally can create it again after the removal
			// destroys it.
			string banner = new List<string>( MoPub.banners.Keys )[0];
			int last = UserState.lastRemoveAds;
			try {
				SoomlaStore.testPaid = true;
				offer.Open();
				Game.Step();
				offer.buttonBuyNow.onClick.Invoke();
				Game.Step( 2 );
				Assert.False( UserState.showAds );
				Assert.False( offer.panel.activeSelf );
				// A paid removal destroys the banner, and the panel closes.
				Assert.False( MoPub.banners.ContainsKey( banner ) );
				// Ads are switched back on by hand so that the restore below has something to take
				// away again.
				UserState.showAds = true;
				board.bottomPanel.showSettings();
				Game.Step();
				board.settingsPanel.OnRestorePurchases();
				Game.Step( 2 );
				Assert.False( UserState.showAds );
				// A successful restore reuses the error dialog with its success title.
				Assert.Equal( key( "TEXT_RESTORE_SUCCESS_TITLE" ), board.settingsPanel.errorDialog.title.text );
				board.settingsPanel.errorDialog.OnClose();
				board.settingsPanel.OnClose();
				Game.Step( 2 );
			} finally {
				SoomlaStore.testPaid = false;
				UserState.showAds = true;
				UserState.lastRemoveAds = last;
				// Creating the banner again at the top leaves later tests with the same ad state
				// as before.
				MoPub.createBanner( banner, MoPubAdPosition.TopCenter );
				Game.Step();
			}
		}
	}
}
