/*
 * Drives the panels opened from the bottom bar through the same handlers their buttons and toggles
 * call, then checks prefs, game data, stats and on-screen texts. Settings changes that need a new
 * deal go through the yes/no panel: Yes deals a game with the new mode, and No reverts the toggle
 * and the pref. Stats and achievements tests first win the scripted easy game, then follow the
 * after-win route from stats through the profile to the new-game panel. The tests share the "game"
 * collection fixture, and the tutorial test reads what that fixture recorded at start-up. Each
 * test switches its settings back or restores the values it saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.velvovik.soliatire;
using com.velvovik.solitaire;
using com.velvovik.solitaire.data;
using com.velvovik.solitaire.data.state;
using com.velvovik.solitaire.ui;
using com.velvovik.solitaire.utils;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Solitaire.Tests {
	// The panels reached from the bottom panel: settings, languages, profile, stats and
	// achievements, the new-game panel, and the first-screen tutorial.
	[Collection( "game" )]
	public class PanelTests {
		/// <summary>
		/// The fixture is kept because the tutorial test reads the tutorial texts and pointer
		/// scales it recorded during start-up.
		/// </summary>
		readonly GameFixture start;

		public PanelTests( GameFixture fixture ) {
			start = fixture;
		}

		static UIGameBoard board { get { return Game.board; } }
		static GameData data { get { return Game.main.gameData; } }

		// Whether the panel is up, with what the screen shows when it is not as expected.
		static void shown( Component panel, bool expected = true ) {
			// On failure the message names the panel and describes the whole scene.
			Assert.True( panel.gameObject.activeSelf == expected, ( expected ? "not shown: " : "shown: " ) + panel.name + "\n" + Scene.Describe() );
		}

		static void hidden( Component panel ) {
			shown( panel, false );
		}

		// A tap on a toggle: it flips and its onValueChanged runs the handler the inspector wires.
		static void click( Toggle toggle, Action handler ) {
			// Set with false flips isOn without firing onValueChanged; the handler is then called
			// by hand, so it runs exactly once, and a frame is stepped.
			toggle.Set( !toggle.isOn, false );
			handler();
			Game.Step();
		}

		// Wins easyWin in draw 1 and skips the win animation to the winning panel.
		static void winEasyGame() {
			Game.Deal( Game.easyWin );
			Game.PlayEasyWin();
			// The game stops playing as soon as the last card goes home, before the win animation.
			Assert.False( data.isPlaying );
			Game.main.skipWinAnim();
			Assert.True( Host.RunUntil( () => board.winningPanel.gameObject.activeSelf, 10f ), "no winning panel" );
		}

		// From the stats panel back through the profile, which after a win goes on to the
		// new-game panel.
		static UINewGame closeStatsAfterWin() {
			// After a win, closing the profile leads on to the new-game panel instead of back to
			// the board.
			board.statsPanel.OnClose();
			Game.Step();
			hidden( board.statsPanel );
			shown( board.profilePanel );
			board.profilePanel.OnClose();
			Game.Step();
			hidden( board.profilePanel );
			UINewGame newGame = board.newGamePanel;
			shown( newGame );
			return newGame;
		}

		static void openStats() {
			// The themes button opens the profile, and its achievements button replaces the
			// profile with the stats panel.
			board.bottomPanel.showThemes();
			Game.Step();
			board.profilePanel.OnAchievements();
			Game.Step();
			hidden( board.profilePanel );
			shown( board.statsPanel );
		}

		/// <summary>
		/// Rows are collected in child order, one component of type T from each child.
		/// </summary>
		static List<T> rows<T>( GameObject container ) where T : Component {
			List<T> all = new List<T>();
			foreach( Transform child in container.transform ) {
				all.Add( child.GetComponent<T>() );
			}
			return all;
		}

		static UIAchievementItem achievementRow( string title ) {
			// Rows are matched on their untranslated title key, and Single fails if no row or more
			// than one row has it.
			return rows<UIAchievementItem>( board.statsPanel.scrollContainer ).Single( r => r.title.orignalText == title );
		}

		[Fact]
		public void SettingsShowTheVersionAndDrawThreeConfirmedDealsADrawThreeGame() {
			Game.Deal( Game.easyWin );
			UISettings settings = board.settingsPanel;
			board.bottomPanel.showSettings();
			Game.Step();
			shown( settings );
			Assert.Equal( "Version " + TrackedBundleVersion.Current + "P", settings.version.text );
			Assert.Equal( "Player ID: " + SolitaireClient.instance.ClientId, settings.clientID.text );
			Assert.True( settings.draw1Cards.isOn );
			// The choice not taken is in muted blue.
			Assert.Equal( new Color( 146 / 255f, 155 / 255f, 1f ), settings.draw3CardsText.color );

			// Switching to draw 3 needs a new deal, so it asks first, and Yes deals a different
			// deck.
			click( settings.draw3Cards, settings.On3Cards );
			shown( board.yesNoPanel );
			board.yesNoPanel.OnYes();
			Game.WaitDeal();
			hidden( settings );
			Assert.Equal( 3, SolitairePrefs.cardsTurned );
			Assert.Equal( 3, data.currentCardTurn );
			Assert.NotEqual( Game.easyWin, data.lastDeck );
			board.uiDeck.OnClicked();
			Game.Settle();
			// One tap turns three cards: the stock goes from 24 to 21, and the waste holds 3.
			Assert.Equal( 21, data.deck.getSize() );
			Assert.Equal( 3, board.wasteCards.uiCards.Count );

			// Draw 1 answered No keeps draw 3, for the next new game too.
			board.bottomPanel.showSettings();
			Game.Step();
			click( settings.draw1Cards, settings.On1Cards );
			shown( board.yesNoPanel );
			// No sets the toggles back to draw 3, and the pref keeps the value of 3.
			board.yesNoPanel.OnNo();
			Game.Step();
			Assert.True( settings.draw3Cards.isOn && !settings.draw1Cards.isOn );
			Assert.Equal( 3, SolitairePrefs.cardsTurned );
			settings.OnClose();
			// A new game dealt from the new-game panel still turns three, so the pref outlives the
			// game it was chosen in.
			board.showNewGame( true );
			board.newGamePanel.OnNewGame();
			Game.WaitDeal();
			Assert.Equal( 3, data.currentCardTurn );

			// Back to draw 1 the same way.
			board.bottomPanel.showSettings();
			Game.Step();
			Assert.True( settings.draw3Cards.isOn );
			click( settings.draw1Cards, settings.On1Cards );
			board.yesNoPanel.OnYes();
			Game.WaitDeal();
			Assert.Equal( 1, SolitairePrefs.cardsTurned );
			Assert.Equal( 1, data.currentCardTurn );
		}

		[Fact]
		public void SettingsSwitchesApplyAtOnceWithoutANewGame() {
			Game.Deal( Game.easyWin );
			UISettings settings = board.settingsPanel;
			AudioSource music = Game.main.soundManager.music;
			board.bottomPanel.showSettings();
			Game.Step();

			// The hand switch moves the deck, the foundations and the waste to their left or right
			// anchors at once; foundation index 3 stands in for all of them.
			click( settings.leftHand, settings.OnLeftHand );
			Assert.False( SolitairePrefs.isRightHand );
			Assert.Equal( board.leftDeck.transform.position, board.uiDeck.transform.position );
			Assert.Equal( board.leftfoundationCards[3].transform.position, board.foundationCards[3].transform.position );
			Assert.Equal( board.leftWaste.transform.position, board.wasteCards.transform.position );
			click( settings.rightHand, settings.OnRightHand );
			Assert.True( SolitairePrefs.isRightHand );
			Assert.Equal( board.rightDeck.transform.position, board.uiDeck.transform.position );
			Assert.Equal( board.rightfoundationCards[3].transform.position, board.foundationCards[3].transform.position );
			Assert.Equal( board.rightWaste.transform.position, board.wasteCards.transform.position );

			// The animation toggles work as one choice: picking a speed clears the one picked
			// before.
			click( settings.animFast, settings.OnFast );
			Assert.Equal( ANIM_SPEED.FAST, SolitairePrefs.animationSpeed );
			Assert.False( settings.animSlow.isOn );
			click( settings.animNone, settings.OnNone );
			Assert.Equal( ANIM_SPEED.OFF, SolitairePrefs.animationSpeed );
			Assert.False( settings.animFast.isOn );
			click( settings.animSlow, settings.OnSlow );
			Assert.Equal( ANIM_SPEED.NORMAL, SolitairePrefs.animationSpeed );
			Assert.False( settings.animNone.isOn );

			// The score/moves switch hides and shows the bottom bar's counters and the settings'
			// off marker.
			click( settings.scoreMoves, settings.OnScoreMoves );
			Assert.False( board.bottomPanel.scoresMovesObject.activeSelf );
			shown( settings.scoringOff );
			click( settings.scoreMoves, settings.OnScoreMoves );
			Assert.True( board.bottomPanel.scoresMovesObject.activeSelf );

			click( settings.soundsOnOff, settings.OnSounds );
			Assert.False( SolitairePrefs.playSounds );
			shown( settings.soundsOff );
			click( settings.soundsOnOff, settings.OnSounds );
			Assert.True( SolitairePrefs.playSounds );

			click( settings.musicOnOff, settings.OnMusic );
			// Stopping the music is checked after ten frames, not one.
			Game.Step( 10 );
			Assert.False( music.isPlaying );
			shown( settings.musicOff );
			click( settings.musicOnOff, settings.OnMusic );
			Assert.True( music.isPlaying );

			// None of these switches asked for confirmation or dealt again: the deck is still
			// easyWin with a full stock of 24.
			hidden( board.yesNoPanel );
			Assert.Equal( Game.easyWin, data.lastDeck );
			Assert.Equal( 24, data.deck.getSize() );
			settings.OnClose();
			Game.Step();
			hidden( settings );
		}

		[Fact]
		public void SettingsVegasDealsAVegasGameAndCumulativeCarriesItsScore() {
			Game.Deal( Game.easyWin );
			UISettings settings = board.settingsPanel;
			// The carried Vegas total is saved here and written back at the end.
			int carried = SolitaireStats.vegasCumulativeScore;
			board.bottomPanel.showSettings();
			Game.Step();
			click( settings.vegasToggle, settings.OnVegaScoring );
			board.yesNoPanel.OnYes();
			Game.WaitDeal();
			Assert.Equal( SCORING.VEGAS, data.currentGameType );
			// The game type joins the draw mode and Vegas, and the game starts at its stake score.
			Assert.Equal( "1cardvegas", data.gameType );
			Assert.Equal( data.startVegasScore, data.score );
			Assert.Equal( "Score " + data.startVegasScore.ToString( "n0" ), board.bottomPanel.score.text );

			board.bottomPanel.showSettings();
			Game.Step();
			Assert.True( settings.vegasToggle.isOn );
			shown( settings.vegasOn );
			click( settings.vegasCumulative, settings.OnVegasCumulative );
			board.yesNoPanel.OnYes();
			Game.WaitDeal();
			Assert.Equal( "vegasCumulative", data.gameType );
			// Cumulative adds the new stake to the carried total, and the stats keep the running
			// score.
			Assert.Equal( carried + data.startVegasScore, data.score );
			Assert.Equal( data.score, SolitaireStats.vegasCumulativeScore );

			// Cumulative off, then Vegas off, each through its confirm.
			board.bottomPanel.showSettings();
			Game.Step();
			Assert.True( settings.vegasCumulative.isOn );
			click( settings.vegasCumulative, settings.OnVegasCumulative );
			board.yesNoPanel.OnYes();
			Game.WaitDeal();
			Assert.False( SolitairePrefs.vegasCumulative );
			Assert.Equal( "1cardvegas", data.gameType );
			board.bottomPanel.showSettings();
			Game.Step();
			click( settings.vegasToggle, settings.OnVegaScoring );
			board.yesNoPanel.OnYes();
			Game.WaitDeal();
			Assert.Equal( SCORING.STANDARD, SolitairePrefs.scoringMode );
			Assert.Equal( SCORING.STANDARD, data.currentGameType );
			Assert.Equal( 0, data.score );
			// Writes back the carried total, which the cumulative game changed.
			SolitaireStats.vegasCumulativeScore = carried;
		}

		[Fact]
		public void SettingsChangeCancelledKeepsTheGameAndTheChoice() {
			Game.Deal( Game.easyWin );
			UISettings settings = board.settingsPanel;
			board.bottomPanel.showSettings();
			Game.Step();

			click( settings.draw3Cards, settings.On3Cards );
			// No reverts both the pref and the toggles, and it makes the close button usable
			// again.
			board.yesNoPanel.OnNo();
			Assert.Equal( 1, SolitairePrefs.cardsTurned );
			Assert.True( settings.draw1Cards.isOn );
			Assert.False( settings.draw3Cards.isOn );
			Assert.True( settings.closeBtn.interactable );

			click( settings.vegasToggle, settings.OnVegaScoring );
			board.yesNoPanel.OnNo();
			Assert.Equal( SCORING.STANDARD, SolitairePrefs.scoringMode );
			Assert.False( settings.vegasToggle.isOn );
			shown( settings.vegasOff );

			// Cumulative cancelled keeps the game's own score.
			data.score = 35;
			click( settings.vegasCumulative, settings.OnVegasCumulative );
			board.yesNoPanel.OnNo();
			Assert.False( SolitairePrefs.vegasCumulative );
			Assert.False( settings.vegasCumulative.isOn );
			Assert.Equal( 35, data.score );

			// A cancelled change leaves the next one free to ask again.
			click( settings.draw3Cards, settings.On3Cards );
			shown( board.yesNoPanel );
			board.yesNoPanel.OnNo();

			// Thirty frames give any wrongly started deal time to show before the game is checked.
			Game.Step( 30 );
			shown( settings );
			Assert.Equal( Game.easyWin, data.lastDeck );
			Assert.Equal( 1, data.currentCardTurn );
			Assert.Equal( SCORING.STANDARD, data.currentGameType );
			Assert.Equal( 24, data.deck.getSize() );
			settings.OnClose();
			Game.Step();
		}

		[Fact]
		public void LanguagePickedSwitchesTheTextsAndIsKept() {
			Game.Deal( Game.easyWin );
			UISettings settings = board.settingsPanel;
			UILanguagesPanel languages = board.languagesPanel;
			Text newText = board.bottomPanel.newText.GetComponent<Text>();
			board.bottomPanel.showSettings();
			Game.Step();
			// The language button swaps the settings panel for the language list, one row per
			// language.
			settings.onLanguage();
			Game.Step();
			hidden( settings );
			shown( languages );
			List<UILanguageElement> list = rows<UILanguageElement>( languages.scrollContainer );
			Assert.Equal( new[] { "English", "Français" }, list.Select( r => r.langName.text ) );
			Assert.True( list[0].checkmark.activeSelf );
			Assert.False( list[1].checkmark.activeSelf );

			// Picking a row closes the list, returns to settings and translates the open texts at
			// once.
			list[1].OnClick();
			Game.Step();
			hidden( languages );
			shown( settings );
			Assert.Equal( "Français", settings.languageText.text );
			Assert.Equal( "Coups 0", board.bottomPanel.moves.text );
			Assert.Equal( "Nouvelle", newText.text );
			Assert.Equal( "french", SolitairePrefs.language );
			// Every screen's text has its French: no English key shows raw.
			IDictionary<string, object> english = (IDictionary<string, object>)( (IDictionary<string, object>)SolitaireClient.instance.config["language"] )["english"];
			Assert.DoesNotContain( english.Keys, k => GameDictionary.instance.getKey( k ) == k );

			// Back to English the same way: the list is built afresh, French checked.
			settings.onLanguage();
			Game.Step();
			list = rows<UILanguageElement>( languages.scrollContainer );
			Assert.Equal( 2, list.Count );
			Assert.True( list[1].checkmark.activeSelf );
			list[0].OnClick();
			Game.Step();
			Assert.Equal( "English", settings.languageText.text );
			Assert.Equal( "Moves 0", board.bottomPanel.moves.text );
			Assert.Equal( "New", newText.text );
			Assert.Equal( "english", SolitairePrefs.language );
			settings.OnClose();
			Game.Step();
		}

		[Fact]
		public void StatsShowTheWonGameInItsDrawMode() {
			GameStats one = SolitaireStats.game1Card;
			// The draw-1 stats are saved before the win, so the expected values can be worked out
			// from them.
			int won = one.gamesWon, played = one.gamesPlayed, best = one.bestScore, least = one.leastMoves;
			float bestTime = one.bestTime, total = one.totalTime;
			string played3 = SolitaireStats.game3Card.gamesPlayed.ToString();
			winEasyGame();
			openStats();
			UIStatsPanel stats = board.statsPanel;
			stats.OnStats();
			Game.Step();
			Assert.True( stats.stats.activeSelf );
			Assert.False( stats.achievements.activeSelf );
			Assert.Equal( ( won + 1 ).ToString(), stats.gamesWon1.text );
			Assert.Equal( ( played + 1 ).ToString(), stats.gamesPlayed1.text );
			Assert.Equal( Math.Max( best, data.score ).ToString(), stats.bestScore1.text );
			// A stored value of zero means none yet, so the win's own value is taken: least 0 with
			// 120 moves shows 120, and least 100 shows 100.
			Assert.Equal( ( least == 0 ? data.moves : Math.Min( least, data.moves ) ).ToString(), stats.leastMoves1.text );
			// Best time follows the same rule, with 0 meaning no time has been recorded yet.
			Assert.Equal( Utils.convertFloatToTime( bestTime == 0f ? data.time : Math.Min( bestTime, data.time ) ), stats.bestTime1.text );
			// Play time reaches the stats in batches, so the last game's remainder may come with this one's.
			Assert.InRange( one.totalTime - total, data.time - 0.05f, data.time + SolitaireClient.instance.updateTimerDelay );
			Assert.Equal( Utils.convertFloatToTime( one.totalTime ), stats.TotalTime1.text );
			// A draw-1 win leaves the draw-3 count as it was.
			Assert.Equal( played3, stats.gamesPlayed2.text );

			// After a win the new-game panel offers no replay and no way back to the board.
			UINewGame newGame = closeStatsAfterWin();
			hidden( newGame.replayBtn );
			hidden( newGame.closeBtn );
			newGame.OnNewGame();
			Game.WaitDeal();
		}

		[Fact]
		public void AchievementsShowPlayAndPayTheirRewardOnce() {
			// The stars tracker brings the trophies row to its level, as daily challenge stars do.
			AchievementData trophies = AchievementManager.instance.getAchivements().Single( a => a.key == "trophies" );
			// The trophies achievement gains exactly what it lacks to reach its maximum, so its
			// claim button appears.
			AchievementManager.instance.gainTrophy( trophies.maxValue - trophies.progress );
			int wonBefore = AchievementState.getWon( "1card" );
			winEasyGame();
			// The count is read after the win, so it includes every achievement that is claimable
			// now.
			int count = AchievementManager.instance.count;
			Game.Step();
			Assert.True( board.bottomPanel.achievementBadge.activeSelf );
			Assert.Equal( count.ToString(), board.bottomPanel.achievementCount.text );

			openStats();
			UIStatsPanel stats = board.statsPanel;
			Assert.True( stats.achievements.activeSelf );
			AchievementData wonData = AchievementManager.instance.getAchivements().Single( a => a.key == "won" && a.gameType == "1card" );
			// Progress stops at maxValue, so a full win count doesn't go past it.
			Assert.Equal( Math.Min( wonBefore + 1, wonData.maxValue ), wonData.progress );
			UIAchievementItem wonRow = achievementRow( "ACH_WON_1CARD" );
			Assert.Equal( "Draw 1 Winner", wonRow.title.GetComponent<Text>().text );
			Assert.Equal( wonData.progress + "/" + wonData.maxValue, wonRow.progressText.text );

			UIAchievementItem row = achievementRow( "ACH_TROPHIES" );
			shown( row.claim );
			Assert.True( row.rewardBtn.interactable );
			int coins = UserState.coins;
			// The reward amount is read from the row's own text, and the claim pays that amount.
			int reward = int.Parse( row.rewardCoins.text );
			row.OnClaim();
			// The button is disabled at once, so a second tap can't pay the reward again.
			Assert.False( row.rewardBtn.interactable );
			Assert.True( reward > 0 );
			Assert.Equal( coins + reward, UserState.coins );
			// Another claim's count-up that cuts into this one still ends on the total.
			Assert.True( Host.RunUntil( () => stats.coins.text == UserState.coins.ToString(), 2f ) );
			Game.Step( 3 );
			Assert.NotEqual( UserState.coins.ToString(), stats.coins.text );
			// A new count-up of 7, started after the first, must still end on the full balance.
			UserState.coins += 7;
			stats.coinCountUp( 7 );
			Host.RunFor( 1f );
			Assert.Equal( UserState.coins.ToString(), stats.coins.text );
			// The claimed row drops out of the count, and the badge stays only while other claims
			// remain.
			Assert.Equal( count - 1, AchievementManager.instance.count );
			Assert.False( achievementRow( "ACH_TROPHIES" ).claim.gameObject.activeSelf );
			Assert.Equal( count > 1, board.bottomPanel.achievementBadge.activeSelf );

			closeStatsAfterWin().OnNewGame();
			Game.WaitDeal();
			// The claimed coins and the extra 7 are still there after a new game.
			Assert.Equal( coins + reward + 7, UserState.coins );
		}

		[Fact]
		public void ProfileShowsCoinsAndStarsAndEachButtonOpensItsPanel() {
			Game.Deal( Game.easyWin );
			UIProfilePanel profile = board.profilePanel;
			board.bottomPanel.showThemes();
			Game.Step();
			shown( profile );
			// The profile shows coins and stars with digit grouping.
			Assert.Equal( "Coins " + UserState.coins.ToString( "n0" ), profile.coins.text );
			Assert.Equal( "Stars " + UserState.stars.ToString( "n0" ), profile.stars.text );

			// Each button hides the profile and opens its panel, and closing that panel brings the
			// profile back.
			profile.OnTheme();
			Game.Step();
			hidden( profile );
			shown( board.allThemesPanel );
			board.allThemesPanel.OnClose();
			Game.Step();
			shown( profile );

			profile.OnAchievements();
			Game.Step();
			hidden( profile );
			shown( board.statsPanel );
			board.statsPanel.OnClose();
			Game.Step();
			shown( profile );

			profile.OnCoinStore();
			Game.Step();
			hidden( profile );
			shown( board.coinStorePanel );
			board.coinStorePanel.OnClose();
			Game.Step();
			shown( profile );

			// Closed during a game it goes back to the board.
			profile.OnClose();
			Game.Step();
			hidden( profile );
			hidden( board.newGamePanel );
			Assert.False( board.UIShowing() );
		}

		[Fact]
		public void TutorialFirstScreenStepsCameInTurnAndDoNotComeBack() {
			string[] steps = { UITutorialManager.FIRST_SCREEN_1, UITutorialManager.FIRST_SCREEN_2, UITutorialManager.FIRST_SCREEN_3 };
			// The fixture recorded the texts of the three first-screen steps in the order they
			// were shown.
			Assert.Equal( steps.Select( id => GameDictionary.instance.getKey( "TUTORIAL_" + id ) ), start.tutorialTexts );
			// The third step's pointer pulses from the second's rest scale, not from where its
			// cut-short pulse left it.
			Assert.Equal( 2, start.pointerScales.Count );
			Assert.Equal( start.pointerScales[0], start.pointerScales[1] );
			foreach( string id in steps ) {
				Assert.True( TutorialState.getStepCompleted( id ) );
				// showStep returns false for a completed step and shows nothing.
				Assert.False( Scene.tutorial.showStep( id ) );
			}
			hidden( Scene.tutorial );
			// Leaving the third step readied the remove-ads offer; a hide with no step open does not show it.
			Assert.Equal( 1, PlayerPrefs.GetInt( "ReadyToPresentOffer" ) );
			Assert.False( board.removeAdsPanel.panel.activeSelf );
		}

		[Fact]
		public void NewGamePanelStartsReplaysOrOpensTheChallenges() {
			Game.Deal( Game.easyWin );
			// A turned card puts the game in progress, so the panel offers close and replay, and
			// 23 cards after the close show that the game was kept.
			board.uiDeck.OnClicked();
			Game.Settle();
			UINewGame panel = board.newGamePanel;
			board.bottomPanel.cancel();
			Game.Step();
			shown( panel );
			shown( panel.closeBtn );
			shown( panel.replayBtn );
			panel.onClose();
			Game.Step();
			hidden( panel );
			Assert.Equal( 23, data.deck.getSize() );

			board.bottomPanel.cancel();
			// Replay deals the same deck again from the start, with the stock full and no moves.
			panel.OnReplayDeck();
			Game.WaitDeal();
			hidden( panel );
			Assert.Equal( Game.easyWin, data.lastDeck );
			Assert.Equal( 24, data.deck.getSize() );
			Assert.Equal( 0, data.moves );

			board.bottomPanel.cancel();
			// The challenge panels open in place of the new-game panel, and closing them returns
			// to it.
			panel.OnDailyChallenge();
			Game.Step();
			hidden( panel );
			shown( board.dailyChallengePanel );
			board.dailyChallengePanel.OnClose();
			Game.Step();
			shown( panel );

			panel.OnThemeChallenges();
			Game.Step();
			hidden( panel );
			shown( board.themeChallengePanel );
			board.themeChallengePanel.OnClose();
			Game.Step();
			shown( panel );

			panel.OnNewGame();
			Game.WaitDeal();
			hidden( panel );
			Assert.NotEqual( Game.easyWin, data.lastDeck );
			Assert.Equal( 24, data.deck.getSize() );
		}

		[Fact]
		public void NewGameButtonWaitsForTheDealAndOpensNothingOverADialog() {
			Game.Deal( Game.easyWin );
			UINewGame panel = board.newGamePanel;
			board.bottomPanel.cancel();
			// Once the new deal has started, cancel opens nothing until the deal is over.
			panel.OnNewGame();
			Assert.True( Host.RunUntil( () => data.isDealing, 60f ), "no deal" );
			board.bottomPanel.cancel();
			Game.Step();
			hidden( panel );
			Game.WaitDeal();

			UISettings settings = board.settingsPanel;
			board.bottomPanel.showSettings();
			// With the yes/no dialog up, cancel leaves the new-game panel shut, and answering No
			// keeps draw 1.
			click( settings.draw3Cards, settings.On3Cards );
			board.bottomPanel.cancel();
			Game.Step();
			hidden( panel );
			shown( board.yesNoPanel );
			board.yesNoPanel.OnNo();
			settings.OnClose();
			Game.Step();
			Assert.Equal( 1, SolitairePrefs.cardsTurned );
		}
	}
}
