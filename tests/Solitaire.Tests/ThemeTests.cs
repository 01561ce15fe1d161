/*
 * Tests daily and theme challenges, buying and using themes and their items, the mystery box,
 * unlock lookups, win animations, day rollover and streaks, and theme pack downloads. Each test
 * wraps its changes in Restore, which snapshots the state keys, coins, stars and challenge id on
 * creation and puts them back, along with closed panels and the main theme, on dispose. Night's
 * ownership is written straight into ThemeUnlockState.themeState by ownNight and lockNight, and
 * read back through nightOwns and the config's unlock list. The pack test serves files from a
 * local HttpListener in a background task and steps the game loop in real time until the cache
 * holds the expected MD5.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading.Tasks;
using com.velvovik.soliatire;
using com.velvovik.solitaire;
using com.velvovik.solitaire.data.state;
using com.velvovik.solitaire.data.theme;
using com.velvovik.solitaire.ui;
using gs.data;
using UnityEngine;
using Xunit;

namespace Solitaire.Tests {
	// Challenges, themes, the mystery box, the win animations and theme packs.
	[Collection( "game" )]
	public class ThemeTests {
		/// <summary>
		/// The fixture is taken only so xUnit starts the shared game before these tests; it is not
		/// stored.
		/// </summary>
		public ThemeTests( GameFixture fixture ) {
		}

		static MainGame main { get { return Game.main; } }
		static UIGameBoard board { get { return Game.board; } }
		static IDictionary<string, object> config { get { return SolitaireClient.instance.config; } }

		// Puts back what a test changes: the coins, stars, day and theme state, the theme (main),
		// the open panels, and a dealt game after a win.
		sealed class Restore : IDisposable {
			/// <summary>
			/// The client state keys a test may change; only these are saved and put back.
			/// </summary>
			static readonly string[] keys = { "dailyChallenge", "firstPlayDate", "lastPlayDate", "consecutiveDaysPlayed",
				"wonToday", "playedToday", "themeState", "themeChallenges" };
			/// <summary>
			/// Field initializers run when Restore is created, so these are the values at the start
			/// of the using block.
			/// </summary>
			readonly int coins = UserState.coins, stars = UserState.stars, dailyId = main.gameData.dailyChallengeId;
			readonly Dictionary<string, object> saved = new Dictionary<string, object>();

			public Restore() {
				foreach( string key in keys ) {
					if( SolitaireClient.instance.state.ContainsKey( key ) ) {
						saved[key] = SolitaireClient.instance.state[key];
					}
				}
				// A round trip through JSON gives new nested objects, so in-place edits during the
				// test do not reach the snapshot.
				saved = JSON.Parse<Dictionary<string, object>>( JSON.Stringify( saved ) );
			}

			public void Dispose() {
				// Any running win animation is skipped and two frames pass before the panels are
				// closed.
				main.skipWinAnim();
				Game.Step( 2 );
				board.winningPanel.close();
				board.newGamePanel.close();
				board.dailyChallengePanel.close();
				board.themeChallengePanel.close();
				board.themePanel.close();
				board.allThemesPanel.close();
				board.profilePanel.close();
				board.toolTip.close();
				board.useThemePanel.close();
				// The coin store is closed only when it is open.
				if( board.coinStorePanel.gameObject.activeSelf ) {
					board.coinStorePanel.Close();
				}
				IDictionary<string, object> state = SolitaireClient.instance.state;
				// Each key is removed first and re-added only if it was saved, so a key the test
				// created does not survive.
				foreach( string key in keys ) {
					state.Remove( key );
					if( saved.ContainsKey( key ) ) {
						state[key] = saved[key];
					}
				}
				UserState.coins = coins;
				UserState.stars = stars;
				main.gameData.dailyChallengeId = dailyId;
				// Item choices go back to 0 and the theme to index 0 (main).
				ThemeState.background = ThemeState.cardback = 0;
				ThemeLoader.instance.changeTheme( 0 );
				// A fresh game is dealt only when none is in progress, e.g. after a win.
				if( !main.gameData.isPlaying ) {
					Game.Deal( Game.easyWin );
				}
			}
		}

		// Night's unlock state: unlocked with these items (their positions) owned; lockNight: none.
		static void ownNight( params object[] items ) {
			// Replaces night's whole entry, so earlier items are dropped; ownNight() with no items
			// leaves night unlocked with nothing owned.
			Dictionary<string, object> night = new Dictionary<string, object>();
			night["unlocked"] = true;
			night["unlocks"] = new List<object>( items );
			ThemeUnlockState.themeState["night"] = night;
		}

		static void lockNight() {
			ThemeUnlockState.themeState.Remove( "night" );
		}

		/// <summary>
		/// Night's unlock list from the config; item 3 is its win animation, 4 its challenge set
		/// and 6 its stickers, as the tests below check.
		/// </summary>
		static List<object> nightUnlocks { get { return ThemeConfig.getTheme( "night" )["unlocks"] as List<object>; } }

		static bool nightOwns( int item ) {
			// Convert.ToInt32 lets ids saved as int, long or double all match.
			return ( ThemeUnlockState.getThemeUnlock( "night" )["unlocks"] as List<object> ).Exists( o => Convert.ToInt32( o ) == item );
		}

		static T child<T>( GameObject container, Predicate<T> match ) where T : Component {
			foreach( Transform t in container.transform ) {
				T c = t.GetComponent<T>();
				// Unity's bool conversion skips destroyed components; the first direct child that
				// matches wins, and null means none.
				if( c && match( c ) ) {
					return c;
				}
			}
			return null;
		}

		// The theme screen's item icon (after the frame that drops the icons a rebuild replaced).
		static UIThemeIcon icon( int id ) {
			Game.Step();
			return child<UIThemeIcon>( board.themePanel.container, i => i.data.Opt<int>( "id" ) == id );
		}

		// Plays the dealt easyWin to its win; the win animation then runs.
		static void win() {
			Game.PlayEasyWin();
			Assert.True( main.gameData.wonLastGame );
		}

		// The skip button, then the winning panel's sequence.
		static void skipToWinningPanel() {
			// The skip button, then 10 s for the panel sequence to finish.
			board.bottomPanel.OnSkipAnim();
			Host.RunFor( 10f );
			Assert.True( board.winningPanel.gameObject.activeSelf );
		}

		[Fact]
		public void DailyChallengeDealsTodaysDeckAndAWinAddsTheStarsAboveTodaysBest() {
			// The first challenge deck is swapped for the easy deck and put back in finally.
			IDictionary<string, object> first = DailyChallengeConfig.decks[0] as IDictionary<string, object>;
			object shipped = first["deck"];
			using( new Restore() ) {
				try {
					first["deck"] = Game.easyWin;
					// First play today and last play yesterday: the update rolls to a new day on
					// deck 0.
					UserState.firstPlayDate = DateTime.Now;
					UserState.lastPlayDate = DateTime.Now.AddDays( -1 );
					main.UpdateLastPlayedDate( DateTime.Now );
					// Set after the roll, so today's best is one star.
					DailyChallengeState.starsToday = 1;
					int coins = UserState.coins, stars = UserState.stars;

					board.showNewGame( true );
					board.newGamePanel.OnDailyChallenge();
					UIDailyChallenge panel = board.dailyChallengePanel;
					Assert.True( panel.gameObject.activeSelf );
					Assert.Equal( "Draw 1", panel.drawType.text );
					Assert.Same( panel.starOn, panel.star1.sprite );
					Assert.Same( panel.starOff, panel.star2.sprite );
					panel.OnPlay();
					Game.WaitDeal();
					Assert.False( panel.gameObject.activeSelf );
					Assert.True( main.gameData.isChallengeGame );
					Assert.Equal( Game.easyWin, main.gameData.lastDeck );
					Assert.Equal( 1, DailyChallengeState.playedToday );

					win();
					// The win reaches three stars; only the two above today's best are added, and
					// the coins are the third scoring entry.
					Assert.Equal( 3, DailyChallengeState.starsToday );
					Assert.Equal( 2, UserState.stars - stars );
					Assert.Equal( DailyChallengeConfig.scoringCoins[2], UserState.coins - coins );
					skipToWinningPanel();
					Assert.True( board.winningPanel.star3.gameObject.activeSelf );
					Assert.Same( board.winningPanel.starOn, board.winningPanel.star3.sprite );
				} finally {
					first["deck"] = shipped;
				}
			}
		}

		[Fact]
		public void ThemeChallengeSwitchesThemeDealsAfterTheVideoAndStoresItsStars() {
			// The first challenge (Dusk) in the data list of night's challenge set; its deck is
			// swapped and restored in finally.
			IDictionary<string, object> dusk = ( ( nightUnlocks[4] as IDictionary<string, object> )["data"] as List<object> )[0] as IDictionary<string, object>;
			object shipped = dusk["deck"];
			using( new Restore() ) {
				try {
					dusk["deck"] = Game.easyWin;
					// Owning only item 4 unlocks night's challenges.
					ownNight( 4 );
					board.showNewGame( true );
					board.newGamePanel.OnThemeChallenges();
					UIThemeChallenge panel = board.themeChallengePanel;
					Assert.True( panel.gameObject.activeSelf );
					Assert.Equal( "Night", panel.themeName.text );
					Assert.False( panel.locked.gameObject.activeSelf );
					// The first three titles; the fourth slot is hidden because night has three
					// challenges.
					Assert.Equal( new[] { "Dusk", "Midnight", "Dawn" }, Array.ConvertAll( panel.challengeItem, i => i.title.text )[..3] );
					Assert.True( panel.challengeItem[2].selectBtn.interactable );
					Assert.False( panel.challengeItem[3].gameObject.activeSelf );
					// Only night has challenges: the arrows come back to it.
					panel.OnRight();
					panel.OnLeft();
					Assert.Equal( "Night", panel.themeName.text );

					int ads = MoPub.shownAds.Count;
					// Picking a challenge closes the panel, switches to night, and plays one ad
					// behind the shield before the deal.
					panel.challengeItem[0].OnClicked( 0 );
					Assert.False( panel.gameObject.activeSelf );
					Assert.Equal( "night", ThemeLoader.instance.curTheme.name );
					Assert.True( main.adShield.activeSelf );
					Assert.True( Host.RunUntil( () => !main.adShield.activeSelf ) );
					Game.WaitDeal();
					Assert.Equal( ads + 1, MoPub.shownAds.Count );
					Assert.True( main.gameData.isThemeChallengeGame );
					Assert.Equal( Game.easyWin, main.gameData.lastDeck );

					win();
					// The win stores three stars under the first challenge's key "0".
					Assert.Equal( 3, ThemeChallenges.getChallengeData( "night" ).Opt<int>( "0" ) );
					skipToWinningPanel();
					board.showNewGame( true );
					board.newGamePanel.OnThemeChallenges();
					// On reopening, the first item shows its third star on and the second item has
					// none.
					Assert.Same( panel.challengeItem[0].starOn, panel.challengeItem[0].star3.sprite );
					Assert.Same( panel.challengeItem[1].starOff, panel.challengeItem[1].star1.sprite );
				} finally {
					dusk["deck"] = shipped;
				}
			}
		}

		[Fact]
		public void BuyingAThemeUnlocksItAndUsingItRebindsTheBoardAndMusic() {
			using( new Restore() ) {
				lockNight();
				// 1000 extra coins are enough for the 500 the theme costs.
				UserState.coins += 1000;
				int coins = UserState.coins;
				// showThemes opens the profile, whose theme button opens the list; a frame passes
				// for it to build.
				board.bottomPanel.showThemes();
				board.profilePanel.OnTheme();
				Game.Step();
				Assert.False( board.profilePanel.gameObject.activeSelf );
				// Display order: main, then night, locked and new.
				List<UIThemeSelectBrn> buttons = new List<UIThemeSelectBrn>();
				foreach( Transform t in board.allThemesPanel.container.transform ) {
					buttons.Add( t.GetComponent<UIThemeSelectBrn>() );
				}
				Assert.Equal( 2, buttons.Count );
				Assert.False( buttons[0].lockImage.gameObject.activeSelf );
				Assert.True( buttons[1].lockImage.gameObject.activeSelf );
				Assert.True( buttons[1].newImage.activeSelf );

				buttons[1].OnClick();
				UIThemeSelect panel = board.themePanel;
				Assert.False( board.allThemesPanel.gameObject.activeSelf );
				Assert.Equal( "Night", panel.themeName.text );
				Assert.True( panel.locked.gameObject.activeSelf );
				Assert.Equal( "500", panel.cost.text );
				// Buying takes the 500 coins and records item 2 of night's unlocks as owned.
				panel.OnBuyTheme();
				Assert.Equal( 500, coins - UserState.coins );
				Assert.True( nightOwns( 2 ) );
				Assert.False( panel.locked.gameObject.activeSelf );
				Assert.True( panel.useTheme.gameObject.activeSelf );

				// Using the theme switches the background, the card faces and the music to night's
				// assets and plays the music.
				panel.OnUse();
				Assert.Equal( 1, ThemeState.curTheme );
				Assert.Equal( "night/background0", board.background.sprite.name );
				Assert.StartsWith( "night/", board.tableauCards[0].uiCards[0].image.sprite.name );
				Assert.Equal( "night/music", main.soundManager.music.clip.name );
				Assert.True( main.soundManager.music.isPlaying );
				Assert.True( panel.inUse.gameObject.activeSelf );
				// Confirming closes both panels; the choice is saved in the client state as
				// theme.curTheme.
				board.useThemePanel.OnYes();
				Assert.False( board.useThemePanel.gameObject.activeSelf );
				Assert.False( panel.gameObject.activeSelf );
				Assert.Equal( 1, SolitaireClient.instance.state.Opt<int>( "theme.curTheme" ) );
			}
		}

		[Fact]
		public void MysteryBoxUnlocksALockedThemeAndShowsItAfterTheAnimation() {
			using( new Restore() ) {
				lockNight();
				UserState.coins += 1000;
				int coins = UserState.coins;
				board.bottomPanel.showThemes();
				// The box shows open when there are enough coins; with too few it shows closed, as
				// a later test checks.
				Assert.Same( board.profilePanel.boxOpen, board.profilePanel.storeImage.sprite );
				// Opening the box charges boxCost and, night being the only locked theme, unlocks
				// it.
				board.profilePanel.OnStore();
				UIGotchaPanel box = board.gotchaPanel;
				Assert.True( box.gameObject.activeSelf );
				Assert.False( board.profilePanel.gameObject.activeSelf );
				Assert.Equal( config.Opt<int>( "boxCost" ), coins - UserState.coins );
				Assert.Equal( "Night", box.themeName.text );
				Assert.Equal( "A dark table under the stars.", box.text.text );
				Assert.NotNull( ThemeUnlockState.getThemeUnlock( "night" ) );

				// The background button stays disabled until the box animation reports its end.
				Assert.False( box.backgroundBtn.interactable );
				box.gotcha.GetComponent<AnimationGotcha>().OnAnuimationComplete();
				Assert.True( box.backgroundBtn.interactable );
				// Closing the box opens the theme panel on night with the use button shown.
				box.close();
				Assert.False( box.gameObject.activeSelf );
				Assert.True( board.themePanel.gameObject.activeSelf );
				Assert.Equal( "Night", board.themePanel.themeName.text );
				Assert.True( board.themePanel.useTheme.gameObject.activeSelf );
			}
		}

		[Fact]
		public void WinPlaysTheUnlockedSpirographThenTheWinningPanel() {
			using( new Restore() ) {
				// Owning item 3 gives night's win animation to the win in the main theme.
				ownNight( 3 );
				Game.Deal( Game.easyWin );
				win();
				Host.RunFor( 3f );
				Assert.Equal( 52, main.cards.Count );
				// Three seconds in, the cards are children of the win animation layer.
				Assert.Same( board.winAnimationLayer.transform, main.cards[1].transform.parent );
				// Night's curve reaches 330 from the centre; main's default one stays within 300.
				float radius = 0f;
				foreach( UICard card in main.cards ) {
					radius = Mathf.Max( radius, card.transform.localPosition.magnitude );
				}
				Assert.InRange( radius, 305f, 330.5f );
				// The position changes over one frame, so the curve is still moving.
				Vector3 was = main.cards[1].transform.localPosition;
				Game.Step();
				Assert.NotEqual( was, main.cards[1].transform.localPosition );
				skipToWinningPanel();
			}
		}

		[Fact]
		public void ThemePackIsCachedOnlyWhenItsMd5Matches() {
			// Fixed seeds give repeatable 40000-byte packs; flipping the low bit of one byte makes
			// the damaged copy's MD5 differ from v2's.
			byte[] v2 = pack( 2 ), v3 = pack( 3 ), damaged = (byte[])v2.Clone();
			damaged[0] ^= 1;
			List<string> asked = new List<string>();
			string baseUrl;
			// Paths holding "/2/" get the damaged bytes and "/3/" get v3; every other path returns
			// 404.
			HttpListener listener = serve( new Dictionary<string, byte[]> { { "/2/", damaged }, { "/3/", v3 } }, out baseUrl, asked );
			Dictionary<string, object> file = new Dictionary<string, object> {
				{ "type", "theme" }, { "name", "night.pack" }, { "version", "2" }, { "theme", "night" },
				{ "md5", new Dictionary<string, object> { { "Android", md5( v2 ) } } } };
			string cache = Path.Combine( Application.persistentDataPath, "Cache" );
			using( new Restore() ) {
				try {
					// The dlc config points at the local server and is reloaded by ConfigChanged.
					config["dlc"] = new Dictionary<string, object> { { "baseUrl", baseUrl }, { "files", new List<object> { file } } };
					main.ConfigChanged();
					ownNight();
					board.showThemePanel( 1 );
					// The server's version 2 arrives damaged: its MD5 differs from the config's.
					ThemeData night = ThemeLoader.instance.getTheme( "night" );
					bool began = false;
					board.themePanel.OnDownload();
					// began records that the progress went above 0, and the wait ends only when it
					// later falls back to 0, after the damaged pack was rejected.
					waitFor( () => ( began |= night.progression > 0f ) && night.progression == 0f );
					Assert.False( CacheManager.instance.hasFile( "night.pack" ) );

					// A pack that the server does not have (an error status) ends its load.
					night.loadSelectFile( baseUrl + "/android/themes/1/night.select", night.selectBundleName, night.selectBundleVersion );
					Assert.True( night.isLoading );
					waitFor( () => !night.isLoading );

					// Version 3 with v3's MD5 is then downloaded and kept in the cache.
					file["version"] = "3";
					file["md5"] = new Dictionary<string, object> { { "Android", md5( v3 ) } };
					main.ConfigChanged();
					board.themePanel.OnDownload();
					waitFor( () => CacheManager.instance.hasFile( "night.pack", md5( v3 ) ) );
					// The requests in the order they completed: the damaged pack, the missing
					// select file and the good pack.
					Assert.Equal( new[] { "/android/themes/2/night.pack", "/android/themes/1/night.select", "/android/themes/3/night.pack" }, asked );
					Assert.False( CacheManager.instance.hasFile( "night.pack", md5( v2 ) ) );
					// The cache holds a single file, named after the pack and its MD5, holding
					// exactly v3's bytes.
					Assert.Equal( new[] { Path.Combine( cache, "night.pack." + md5( v3 ) ) }, Directory.GetFiles( cache ) );
					Assert.Equal( v3, File.ReadAllBytes( Path.Combine( cache, "night.pack." + md5( v3 ) ) ) );
				} finally {
					// Stopping the listener makes the pending GetContextAsync throw, which ends
					// the server task.
					listener.Stop();
					config.Remove( "dlc" );
					CacheManager.instance.clearCache();
				}
			}
		}

		static byte[] pack( int seed ) {
			byte[] bytes = new byte[40000];
			// System.Random with a fixed seed gives the same bytes on each run of the same
			// runtime.
			new System.Random( seed ).NextBytes( bytes );
			return bytes;
		}

		static string md5( byte[] bytes ) {
			// 32 lowercase hex characters, as the config's md5 entries are compared against.
			return Convert.ToHexStringLower( MD5.HashData( bytes ) );
		}

		// Runs the loop until done, for at most 30 real seconds (the download runs in real time).
		static void waitFor( Func<bool> done ) {
			// The clock is real time because the download does not follow the game's stepped time.
			System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
			while( !done() ) {
				Assert.True( clock.Elapsed.TotalSeconds < 30, "no answer" );
				Game.Step();
			}
		}

		// Serves from 127.0.0.1 at a free port: a path holding a key gets its bytes, in two halves
		// 0.2 s apart (so the download's progress shows before its end); any other is not found.
		static HttpListener serve( Dictionary<string, byte[]> packs, out string baseUrl, List<string> asked ) {
			// Binding port 0 gets a free port from the OS, which is released for HttpListener to
			// take.
			TcpListener probe = new TcpListener( IPAddress.Loopback, 0 );
			probe.Start();
			baseUrl = "http://127.0.0.1:" + ( (IPEndPoint)probe.LocalEndpoint ).Port;
			probe.Stop();
			HttpListener listener = new HttpListener();
			// HttpListener prefixes must end in a slash.
			listener.Prefixes.Add( baseUrl + "/" );
			listener.Start();
			Task.Run( async () => {
				while( true ) {
					HttpListenerContext context;
					try {
						context = await listener.GetContextAsync();
					} catch( Exception ) {
						return;
					}
					string path = context.Request.Url.AbsolutePath;
					// The default is an empty 404 body; a path containing a key is served that
					// key's bytes, and a later match overrides an earlier one.
					byte[] body = new byte[0];
					context.Response.StatusCode = 404;
					foreach( KeyValuePair<string, byte[]> pack in packs ) {
						if( path.Contains( pack.Key ) ) {
							body = pack.Value;
							context.Response.StatusCode = 200;
						}
					}
					// The full length is sent first, then half the bytes, e.g. 20000 of 40000, and
					// the rest after 200 ms.
					context.Response.ContentLength64 = body.Length;
					context.Response.OutputStream.Write( body, 0, body.Length / 2 );
					context.Response.OutputStream.Flush();
					await Task.Delay( 200 );
					context.Response.OutputStream.Write( body, body.Length / 2, body.Length - body.Length / 2 );
					context.Response.Close();
					// Locked because the server task adds paths while the test thread reads the
					// list.
					lock( asked ) {
						asked.Add( path );
					}
				}
			} );
			return listener;
		}

		[Fact]
		public void NewDayResetsTodaysStarsAndRollsTheDeckByDaysSinceFirstPlay() {
			using( new Restore() ) {
				DateTime today = DateTime.Now;
				// First play four days ago and last play yesterday, so the update rolls to a new
				// day.
				UserState.firstPlayDate = today.AddDays( -4 );
				UserState.lastPlayDate = today.AddDays( -1 );
				DailyChallengeState.starsToday = 2;
				DailyChallengeState.playedToday = 1;
				main.UpdateLastPlayedDate( today );
				// Four days since the first play over three decks: the second deck.
				IDictionary<string, object> deck = DailyChallengeConfig.decks[1] as IDictionary<string, object>;
				Assert.Equal( deck["deck"], DailyChallengeState.deck );
				// The rolled deck is a draw-3 one, which the panel shows as "Draw 3" with no
				// stars.
				Assert.Equal( "3card", DailyChallengeState.type );
				Assert.Equal( 0, DailyChallengeState.starsToday );
				Assert.Equal( 0, DailyChallengeState.playedToday );
				board.showDailyChallenge( true );
				Assert.Equal( "Draw 3", board.dailyChallengePanel.drawType.text );
				Assert.Same( board.dailyChallengePanel.starOff, board.dailyChallengePanel.star1.sprite );

				// Later the same day nothing rolls.
				DailyChallengeState.starsToday = 2;
				// Five days would pick the third deck (5 mod 3 = 2), so an unchanged deck shows
				// that the same-day update rolled nothing.
				UserState.firstPlayDate = today.AddDays( -5 );
				main.UpdateLastPlayedDate( today );
				Assert.Equal( 2, DailyChallengeState.starsToday );
				Assert.Equal( deck["deck"], DailyChallengeState.deck );
			}
		}

		[Fact]
		public void StreaksGrowByOneDayAndRestartAfterAGap() {
			using( new Restore() ) {
				DateTime today = DateTime.Now;
				// Yesterday's play adds one (4 → 5), a second update on the same day adds nothing,
				// and a three-day gap restarts at 1.
				UserState.lastPlayDate = today.AddDays( -1 );
				UserState.consecutiveDaysPlayed = 4;
				main.UpdateLastPlayedDate( today );
				Assert.Equal( 5, UserState.consecutiveDaysPlayed );
				main.UpdateLastPlayedDate( today );
				Assert.Equal( 5, UserState.consecutiveDaysPlayed );
				UserState.lastPlayDate = today.AddDays( -3 );
				main.UpdateLastPlayedDate( today );
				Assert.Equal( 1, UserState.consecutiveDaysPlayed );

				// The challenge streak follows the same rules and keeps only the date part of the
				// day.
				DailyChallengeState.lastPlayDate = today.AddDays( -1 );
				DailyChallengeState.consecutiveDaysPlayed = 4;
				main.UpdateLastChallengePlayedDate( today );
				Assert.Equal( 5, DailyChallengeState.consecutiveDaysPlayed );
				main.UpdateLastChallengePlayedDate( today );
				Assert.Equal( 5, DailyChallengeState.consecutiveDaysPlayed );
				DailyChallengeState.lastPlayDate = today.AddDays( -3 );
				main.UpdateLastChallengePlayedDate( today );
				Assert.Equal( 1, DailyChallengeState.consecutiveDaysPlayed );
				Assert.Equal( today.Date, DailyChallengeState.lastPlayDate );
			}
		}

		[Fact]
		public void ThemeChallengesStayLockedUntilTheirSetIsOwned() {
			using( new Restore() ) {
				// Items 0 and 1 are owned but not the challenge set (4), so the challenges stay
				// locked.
				ownNight( 0, 1 );
				board.showNewGame( true );
				board.newGamePanel.OnThemeChallenges();
				UIThemeChallenge panel = board.themeChallengePanel;
				Assert.True( panel.locked.gameObject.activeSelf );
				Assert.False( panel.challengeItem[0].selectBtn.interactable );
				// A click on a locked challenge changes nothing: the panel stays, the theme stays
				// main and no ad starts.
				panel.challengeItem[0].OnClicked( 0 );
				Assert.True( panel.gameObject.activeSelf );
				Assert.Equal( 0, ThemeState.curTheme );
				Assert.False( main.adShield.activeSelf );

				// The config's challenge set of a theme; none for a name no theme has.
				Assert.Same( nightUnlocks[4], ThemeConfig.getChallenges( "night" ) );
				Assert.Null( ThemeConfig.getChallenges( "nosuch" ) );
			}
		}

		[Fact]
		public void ALockedThemeIsNeitherBoughtWithTooFewCoinsNorUsed() {
			using( new Restore() ) {
				lockNight();
				// One coin short of the 500 price: buying opens the coin store and charges
				// nothing.
				UserState.coins = 499;
				board.showThemePanel( 1 );
				board.themePanel.OnBuyTheme();
				Assert.True( board.coinStorePanel.gameObject.activeSelf );
				Assert.Null( ThemeUnlockState.getThemeUnlock( "night" ) );
				Assert.Equal( 499, UserState.coins );
				board.coinStorePanel.Close();
				// Using a locked theme only shows the tooltip.
				board.themePanel.OnUse();
				Assert.Equal( "Unlock this theme with coins or from the mystery box.", board.toolTip.description.text );
				Assert.Equal( 0, ThemeState.curTheme );
				Assert.True( board.themePanel.locked.gameObject.activeSelf );
			}
		}

		[Fact]
		public void ThemeItemsAreBoughtUsedAndExplainedFromTheirIcons() {
			using( new Restore() ) {
				// Main's red card back costs 100 coins.
				board.showThemePanel( 0 );
				Assert.True( icon( 0 ).iconBuys.gameObject.activeSelf );
				Assert.Equal( "100", icon( 0 ).textCost.text );
				// One coin short of 100: the tooltip shows and the price stays on the icon.
				UserState.coins = 99;
				icon( 0 ).OnBuyItem();
				Assert.Equal( "You need more coins to open the mystery box.", board.toolTip.description.text );
				Assert.Equal( 99, UserState.coins );
				Assert.True( icon( 0 ).iconBuys.gameObject.activeSelf );
				// 150 − 100 leaves 50, and the icon then offers use instead of buying.
				UserState.coins = 150;
				icon( 0 ).OnBuyItem();
				Assert.Equal( 50, UserState.coins );
				Assert.False( icon( 0 ).iconBuys.gameObject.activeSelf );
				Assert.True( icon( 0 ).use.gameObject.activeSelf );

				// Using the item toggles it: the first press picks card back 1, the second goes
				// back to 0.
				icon( 0 ).OnUseItem();
				Assert.Equal( 1, ThemeState.cardback );
				Assert.True( icon( 0 ).inUse.gameObject.activeSelf );
				Assert.Equal( "main/cardBack1", board.tableauCards[6].uiCards[0].back.sprite.name );
				icon( 0 ).OnUseItem();
				Assert.Equal( 0, ThemeState.cardback );
				Assert.Equal( "main/cardBack0", board.tableauCards[6].uiCards[0].back.sprite.name );

				board.showThemePanel( 1 );
				// Item 6's info shows night's sticker title and text in the tooltip.
				icon( 6 ).OnInfoItem();
				Assert.Equal( "Night stickers", board.toolTip.title.text );
				Assert.Equal( "Stickers that appear when you win.", board.toolTip.description.text );
			}
		}

		[Fact]
		public void MysteryBoxSaysSoWithoutTheCoinsOrWithEverythingOwned() {
			using( new Restore() ) {
				lockNight();
				// One coin short of boxCost: the box shows closed, a tooltip explains, and nothing
				// is unlocked.
				UserState.coins = config.Opt<int>( "boxCost" ) - 1;
				board.bottomPanel.showThemes();
				Assert.Same( board.profilePanel.boxClosed, board.profilePanel.storeImage.sprite );
				board.profilePanel.OnStore();
				Assert.Equal( "You need more coins to open the mystery box.", board.toolTip.description.text );
				Assert.False( board.gotchaPanel.gameObject.activeSelf );
				Assert.Null( ThemeUnlockState.getThemeUnlock( "night" ) );

				// With all seven items owned the box offers nothing and takes no coins.
				ownNight( 0, 1, 2, 3, 4, 5, 6 );
				UserState.coins = 1000;
				board.profilePanel.OnStore();
				Assert.Equal( "All unlocked", board.toolTip.title.text );
				Assert.False( board.gotchaPanel.gameObject.activeSelf );
				Assert.Equal( 1000, UserState.coins );
			}
		}

		[Fact]
		public void UnlockedItemPickTakesOnlyWhatIsNotOwnedOrAvailable() {
			IDictionary<string, object> challenges = nightUnlocks[4] as IDictionary<string, object>;
			using( new Restore() ) {
				try {
					ThemeData theme;
					// Everything but item 4 is owned, so a pick exists; it returns the challenge
					// set and records it as owned.
					ownNight( 0, 1, 2, 3, 5, 6 );
					Assert.True( ThemeLoader.instance.checkUnlocks() );
					Assert.Same( challenges, ThemeLoader.instance.getUnlockedItem( out theme ) );
					Assert.Equal( "night", theme.name );
					Assert.True( nightOwns( 4 ) );
					// With nothing left, the pick returns null and sets theme to null.
					Assert.False( ThemeLoader.instance.checkUnlocks() );
					Assert.Null( ThemeLoader.instance.getUnlockedItem( out theme ) );
					Assert.Null( theme );

					// An item offered to all counts as owned.
					challenges["available"] = true;
					// Items 4 and 6 are not owned, but 4 is offered to all, so the pick returns 6;
					// after that pick none remain.
					ownNight( 0, 1, 2, 3, 5 );
					Assert.Same( nightUnlocks[6], ThemeLoader.instance.getUnlockedItem( out theme ) );
					Assert.False( ThemeLoader.instance.checkUnlocks() );
				} finally {
					// The flag is removed in finally so the shared config is left as it was.
					challenges.Remove( "available" );
				}
			}
		}

		[Fact]
		public void ThemeDataFindsOwnedUnlocksByTheirIds() {
			ThemeData night = ThemeLoader.instance.getTheme( "night" );
			using( new Restore() ) {
				lockNight();
				// With night locked, every lookup returns null.
				Assert.Null( night.winAnimsUnlocked() );
				// Unlocked with no unlock list also finds nothing.
				ThemeUnlockState.themeState["night"] = new Dictionary<string, object> { { "unlocked", true } };
				Assert.Null( night.stickersUnlocked() );
				// Ids as saved JSON reads them back.
				ownNight( 3L, 6.0 );
				// Item 3 is the win animation and item 6 the stickers; the kinds not owned return
				// null.
				Assert.Same( nightUnlocks[3], night.winAnimsUnlocked() );
				Assert.Same( nightUnlocks[6], night.stickersUnlocked() );
				Assert.Null( night.soundsUnlocked() );
				Assert.Null( night.challengesUnlocked() );
				Assert.Null( night.animationsUnlocked() );
			}
		}

		[Fact]
		public void ThemeUnlockStateKeepsMainUnlockedAndFindsThemesByConfigIndex() {
			using( new Restore() ) {
				// With no saved theme state, main still reads as unlocked and night (index 1) has
				// no entry.
				SolitaireClient.instance.state.Remove( "themeState" );
				Assert.True( ThemeUnlockState.getThemeUnlock( "main" ).Opt<bool>( "unlocked" ) );
				Assert.Null( ThemeUnlockState.getThemeUnlock( 1 ) );
				// Clearing the flag on what index 0 returns does not make main read as locked.
				ThemeUnlockState.getThemeUnlock( 0 )["unlocked"] = false;
				Assert.True( ThemeUnlockState.getThemeUnlock( "main" ).Opt<bool>( "unlocked" ) );
				ownNight( 2 );
				// Index 1 and the name "night" give the same entry.
				Assert.Same( ThemeUnlockState.getThemeUnlock( "night" ), ThemeUnlockState.getThemeUnlock( 1 ) );
			}
		}

		[Fact]
		public void WinWithAWinAnimationAndStickersOwnedCanShowTheSticker() {
			using( new Restore() ) {
				ownNight( 3, 6 );
				ThemeLoader.instance.changeTheme( 1 );
				Game.Deal( Game.easyWin );
				Game.PlayEasyWinToLastCard();
				// The win picks one of night's animation and the stickers: the seed makes it the second.
				int seed = 0;
				do {
					UnityEngine.Random.InitState( ++seed );
				} while( UnityEngine.Random.Range( 0, 2 ) != 1 );
				UnityEngine.Random.InitState( seed );
				// Tapping the last column's remaining card completes the game.
				Game.Tap( board.tableauCards[6] );
				Assert.True( board.sticker.gameObject.activeSelf );
				Assert.Equal( 1, board.sticker.sprite.texture.width );
				Host.RunFor( 3f );
				// After 3 s every card is back under the card manager and not on the win animation
				// layer.
				Assert.All( main.cards, c => Assert.Same( UICardManager.instance.transform, c.transform.parent ) );
				skipToWinningPanel();
			}
		}

		[Fact]
		public void WinWithNoAnimationConfiguredSpreadsTheCardsBackToTheDeck() {
			// main's anim1 entry is removed for this test and put back in finally.
			IDictionary<string, object> mainTheme = ThemeConfig.getTheme( "main" );
			object anim1 = mainTheme["anim1"];
			using( new Restore() ) {
				try {
					mainTheme.Remove( "anim1" );
					lockNight();
					Game.Deal( Game.easyWin );
					win();
					// The win empties the foundations and hands all 52 cards to the spread, which
					// after 5 s has returned them to the card manager.
					Assert.All( board.foundationCards, f => Assert.Empty( f.uiCards ) );
					Assert.Equal( 52, main.cards.Count );
					Host.RunFor( 5f );
					Assert.All( main.cards, c => Assert.Same( UICardManager.instance.transform, c.transform.parent ) );
					skipToWinningPanel();
				} finally {
					mainTheme["anim1"] = anim1;
				}
			}
		}
	}
}
