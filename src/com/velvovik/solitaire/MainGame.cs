/*
 * Runs a Klondike-style solitaire game as one MonoBehaviour that other code reaches through the
 * static instance. Awake and Start set up orientation, canvas scaling and the analytics, ad and
 * push services. GSInit starts the backend client, and doStartUp runs only once that client is
 * ready and the screen orientation is acceptable. Play goes newGame, then processDeal, then
 * dealDone; turnCard, undoMove and the hint methods then change the shared GameData and
 * UIGameBoard. A game ends in gameOver, gameOverVegas or retire, which award coins and stars, send
 * analytics and start a win animation. Update gates everything on orientation, ticks the client
 * and detects a won or auto-completable board.
 */
using UnityEngine;
using System;
using Facebook.Unity;
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using gs;
using gs.data;
using QuameVio.PandaPop.GS2;
using com.velvovik.soliatire;
using com.velvovik.solitaire.data;
using com.velvovik.solitaire.data.theme;
using com.velvovik.solitaire.data.state;
using com.velvovik.solitaire.ui;
using com.velvovik.solitaire.utils;
using GameAnalyticsSDK;
using com.adjust.sdk;
using Prime31;

namespace com.velvovik.solitaire 
{
	/// <summary>
	/// Awake stores itself in the static instance, and tween callbacks, coroutines and other
	/// classes reach the board, data and sound through it. A second MainGame would replace that
	/// reference when it wakes.
	/// </summary>
	public class MainGame : MonoBehaviour
	{
		// Instance of the main game
		public static MainGame instance = null;

		// local pointer to the game data
		public GameData gameData = null;

		// local pointer to the game board
		public UIGameBoard gameBoard = null;

		// local pointer to the main canvas
		public Canvas mainCanvas = null;

		// UI Scale
		public static Vector3 UIScale = new Vector3(0.7f, 0.7f, 1f);
		public static Vector3 UIScalePopup = new Vector3 (0.5f, 0.5f, 1f);

		// local pointer to the tooltip canvas scaler
		public UnityEngine.UI.CanvasScaler toolTipCanvasScaler = null;

		// local pointer to the main canvas scaler
		public UnityEngine.UI.CanvasScaler mainCanvasScaler = null;

		// local pointer to the main screen
		public GameObject mainScreen = null;

		// local pointer to the loading panel
		public GameObject loading = null;

		// local pointer to the facebook connect
		public FacebookConnect facebookConnect = null;

		// local pointer to the card that deals from
		public GameObject dealLocation = null;

		// local pointer to the theme object
		public GameObject themeObject = null;

		// local pointer to the sound manager
		public SoundManager soundManager = null;

		// local pointer to theme animations
		public GameObject themeAnimation = null;
		/// <summary>
		/// A looping theme animation made by startAnimations from the theme's "loop" index. Each
		/// startAnimations call destroys and replaces it.
		/// </summary>
		public GameObject themeAnimationLooped = null;
		/// <summary>
		/// Cards currently owned by a win animation. doSpiralAnimation, doStickerAnim and
		/// doDefaultAnim refill it. updateSpiroAnim moves these cards, and newGame hands them back
		/// to UICardManager when isGameOverAnim is set.
		/// </summary>
		public List<UICard> cards = new List<UICard>();
		/// <summary>
		/// Starts true and is set again by doDefaultAnim; playSpread3 clears it. newGame reads it
		/// only when the previous game was not active, to decide whether to gather cards left on
		/// the animation layer.
		/// </summary>
		public bool isGameOverAnim = true;

		// Adshield
		public GameObject adShield = null;

		// current orientation
		public ScreenOrientation currentOrientation = ScreenOrientation.Portrait;

		// All themes that are packaged with the game
		public List<ThemeEmbed> embedThemes = new List<ThemeEmbed>();

		// Is this the first game 
		public bool isFirstGame = true;

		// Spiro Data
		public bool doSpiroAnim;
		/// <summary>
		/// The spiro values start equal to doSpiralAnimation's parameter defaults and are
		/// overwritten on every call. spiroTime is the running curve parameter, and spiroTimeOffset
		/// spaces successive cards along the curve.
		/// </summary>
		private float spiroOuterRadios = 240f;
		private float spiroInnerRadius = 40f;
		private float spiroOffset = 100f;
		private float spiroTime = 0f;
		private float spiroTimeOffset = 0.46f;
		private float spiroScale = 1f;

		// Music delay
		private float fMusicTimer = -1f;
		/// <summary>
		/// fMusicTimer is -1 when no replay is pending. Otherwise it holds the realtimeSinceStartup
		/// at which Update calls playMusic again. fMusicDelay is the gap in seconds after a track
		/// ends.
		/// </summary>
		private float fMusicDelay = 3f;
		/// <summary>
		/// Set by doDefaultAnim. gameOver reads it right after playWinAnimation to configure the
		/// skip button and to skip the pre-win sound.
		/// </summary>
		private bool isPlayingDefaultWinAnim = false;

		/// <summary>
		/// Empty until the advertising-id callback in Start fills it in. A push-open ping or
		/// session event sent before then carries an empty value.
		/// </summary>
		public string idfa = string.Empty;

		/// <summary>
		/// Seconds of play not yet reported to SolitaireStats.updateTime. Update flushes it once it
		/// passes the client's updateTimerDelay.
		/// </summary>
		private float timerUpdate = 0f;

		private float tapTimer = 0f;
		private int tapCount = 0;

		// GooglePush
		public readonly string PUSH_SERVER_KEY = "YOUR_PUSH_SERVER_KEY";
		public readonly string PUSH_SERVER_ADDRESS = "http://push.example/PushNotificationsServerProd/UpdateUser/";
		/// <summary>
		/// Base for the query string that notificationReceivedEvent builds when a push is opened.
		/// </summary>
		public readonly string TRACKOPENPUSH_URL = "http://tracking.example/save_pushes.php";

		/// <summary>
		/// Written only by checkRotation. While it is false, Update returns early and
		/// GSInitComplete does not call doStartUp.
		/// </summary>
		private bool orientationGood = false;
		/// <summary>
		/// Set at the end of doStartUp. It stops Update from scheduling the deferred startup again
		/// and lets connectionChanged update themes.
		/// </summary>
		private bool gameLoaded = false;
		/// <summary>
		/// Set by GSInitComplete. Update uses it to run the deferred doStartUp when the backend
		/// finished before the orientation was good.
		/// </summary>
		private bool gsInited = false;
		/// <summary>
		/// The coin reward of the last win. showGameOver passes it to the results panel.
		/// </summary>
		private int coinsGained = 0;
		/// <summary>
		/// Non-null from gameOver until the results are shown. skipWinAnim and the queued
		/// showGameOver delegate use it to tell whether the results are still pending.
		/// </summary>
		private System.Timers.Timer endTimer = null;

		// Gif Data
		private List<Sprite> gifSprites = new List<Sprite>();
		/// <summary>
		/// Decoded frames of the current sticker GIF. updateWinAnims steps through them, and
		/// killWinAnimations destroys their textures.
		/// </summary>
		List<UniGif.GifTexture> gifTexList = null;
		/// <summary>
		/// Index of the GIF frame now on screen.
		/// </summary>
		int curFrame = 0;
		/// <summary>
		/// Seconds left before the next GIF frame. doStickerAnim replaces this initial value with
		/// the first frame's own delay.
		/// </summary>
		float gifDelay = 1f/12f;


		#region Start / Init

		/// <summary>
		/// Set once a device token has gone out in SESSION_DATA. Later sendSessionData calls then
		/// return without sending.
		/// </summary>
		private bool tokenSent = false;

		// Use this for initialization
		void Awake () 
		{
			// Awake runs for every scene object before any Start. So instance and gameData exist
			// before other components' Start code uses MainGame.instance, and GSInit begins the
			// backend connection as early as possible.
			UnityEngine.Debug.Log("MainGame Awake");

			// Set the main instance
			instance = this;

			// Grab the game data
			this.gameData = GameData.instance;

			// Input MultiTouch
			Input.multiTouchEnabled = false;

			// Init Game Analytics
			GameAnalytics.Initialize();

			// debug its inits
			dumpOrientation ();

			// int GSs
			GSInit();

			// Set up screen autorotation. On phones we allow only portait orientations, on ipads only landscape
			if (Utils.isPhone) 
			{
				// Phones accept only the two portrait orientations. If the device still reports
				// landscape, checkRotation shows the rotate message and holds Update.
				Screen.autorotateToPortrait = true;
				Screen.autorotateToPortraitUpsideDown = true;
				Screen.autorotateToLandscapeLeft = false;
				Screen.autorotateToLandscapeRight = false;
			}
			else
			{
				// Tablets accept only the two landscape orientations; portrait triggers the rotate
				// message in checkRotation.
				Screen.autorotateToPortrait = false;
				Screen.autorotateToPortraitUpsideDown = false;
				Screen.autorotateToLandscapeLeft = true;
				Screen.autorotateToLandscapeRight = true;
			}
			// Set our orientation
			Screen.orientation = ScreenOrientation.AutoRotation;
			// Sets the value Update compares with Screen.orientation each frame. Any difference
			// repositions the board once and updates this copy.
			currentOrientation = Screen.orientation;

			// Random number init
			UnityEngine.Random.InitState((int)System.DateTime.Now.Ticks);

			UnityEngine.Debug.Log("MainGame Awake Done");
		}

		// Start is called before the first frame
		void Start () 
		{
			UnityEngine.Debug.Log("MainGame Start");

			// The callback can arrive at any later time. Only idfa is stored from it; the tracking
			// flag and error are ignored.
			Application.RequestAdvertisingIdentifierAsync (
				(string advertisingId, bool trackingEnabled, string error) => 
				{
					instance.idfa = advertisingId;
				}
			);

			if (!Utils.isPhone) 
			{
				// Tablets shrink the loading panel to UIScale, which is 70% on both axes.
				this.loading.transform.localScale = UIScale;
			}

			// Each AudioSource gets its clip once here, so later plays need only start the source.
			soundManager.winSound.clip = soundManager.winClip;
			soundManager.loseSound.clip = soundManager.loseClip;
			soundManager.undoSound.clip = soundManager.undoClip;
			soundManager.flipSound.clip = soundManager.flipClip;


			// Revert sizing if its an ipad
			if (Utils.isPhone) 
			{
				// Phones use a portrait 640x1138 reference and match on width (0). Tablets below
				// use the landscape 1138x640 reference and match on height (1). For both canvases,
				// the short screen side drives the UI scale.
				this.mainCanvasScaler.referenceResolution = new Vector2(640f, 1138f);
				this.mainCanvasScaler.matchWidthOrHeight = 0f;
                this.toolTipCanvasScaler.referenceResolution = new Vector2(640f, 1138f);
                this.toolTipCanvasScaler.matchWidthOrHeight = 0f;
            }
			else
			{
				// The landscape mirror of the phone setup above, applied to both canvas scalers.
				this.mainCanvasScaler.referenceResolution = new Vector2(1138f, 640f);
				this.mainCanvasScaler.matchWidthOrHeight = 1f;
                this.toolTipCanvasScaler.referenceResolution = new Vector2(1138f, 640f);
                this.toolTipCanvasScaler.matchWidthOrHeight = 1f;
            }

            // Adjust, push notifications, MainThreadManager, LeanTween and the ad manager all
            // start here. A game can only reach gameOver after Update has set orientationGood, and
            // Update first runs after Start. So the MainThreadManager that showGameOver uses
            // already exists by then.
            initAdjust ();

			// Init Notifications
			instance.initNotifications();

			// Init the Main Thread Manager
			MainThreadManager.Create ();

			// Init LeanTween
			LeanTween.init();

			// Init AdProviders
			SolitaireAdManager.instance.init();

			UnityEngine.Debug.Log("MainGame Done");
		}

		/// <summary>
		/// Starts the Adjust SDK in the production environment with its logging suppressed.
		/// </summary>
		public void initAdjust()
		{
			string appToken = "YOUR_ADJUST_APP_TOKEN";
			var environment = AdjustEnvironment.Production;
			var adjustConfig = new AdjustConfig(appToken, environment, true);
			adjustConfig.setLogLevel(AdjustLogLevel.Suppress);

			// Added before Adjust.start, so the parameter is in place for the first tracked
			// session.
			Adjust.addSessionCallbackParameter("application_cd", "3038");
			Adjust.start(adjustConfig);
		}

		/// <summary>
		/// Activates Google Play Games as the Social platform and signs the user in. Leaderboard
		/// reports in updateLeaderBoard only go out while Social.localUser.authenticated is true.
		/// </summary>
		public void startGPS()
		{
            UnityEngine.Debug.Log("Google Play Services");
			// recommended for debugging:
			GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;

			// Activate the Google Play Games platform
			GooglePlayGames.PlayGamesPlatform.Activate();

			UnityEngine.Debug.Log("Social.localUser.Authenticate");
			// Authenticate and register a ProcessAuthentication callback
			// This call needs to be made before we can proceed to other calls in the Social API
			Social.localUser.Authenticate((bool success) => 
			{
				UnityEngine.Debug.Log("Social.localUser.Authenticate: " + success);
				// handle success or failure
				if (success) 
				{
					// if this playerPrefs contains no gps... just try to login once.
				}
				else
				{
					// A failed sign-in sets noGPS, and doStartUp checks that flag before calling
					// startGPS again.
					UserState.noGPS = true;
				}
			});
		}

		/// <summary>
		/// All handlers are attached before register, so a registration result delivered straight
		/// away still reaches registrationSucceededEvent or registrationFailedEvent.
		/// </summary>
		public void initNotifications()
		{
            UnityEngine.Debug.Log("GoogleCloudMessaging");
			GoogleCloudMessagingManager.notificationReceivedEvent += notificationReceivedEvent;
			GoogleCloudMessagingManager.registrationSucceededEvent += registrationSucceededEvent;
			GoogleCloudMessagingManager.registrationFailedEvent += registrationFailedEvent;
			GoogleCloudMessagingManager.unregistrationSucceededEvent += unregistrationSucceededEvent;
			GoogleCloudMessagingManager.unregistrationFailedEvent += unregistrationFailedEvent;
			GoogleCloudMessaging.register("YOUR_GCM_SENDER_ID");

			// Check for any notifications that might have arrived while we were running
			GoogleCloudMessaging.checkForNotifications();

			// Etcadroid
			EtceteraAndroid.checkForNotifications();
		}

		public void askNotifications()
		{
		}

		/// <summary>
		/// Logs only the four fixed orientations; any other Screen.orientation value logs nothing.
		/// </summary>
		public void dumpOrientation()
		{
			switch (Screen.orientation) 
			{
			case ScreenOrientation.LandscapeLeft:
				UnityEngine.Debug.Log ("ScreenOrientation.LandscapeLeft");
				break;
				
			case ScreenOrientation.Portrait:
				Debug.Log ("ScreenOrientation.Portrait");
				break;
				
			case ScreenOrientation.PortraitUpsideDown:
				UnityEngine.Debug.Log ("ScreenOrientation.PortraitUpsideDown");
				break;
				
			case ScreenOrientation.LandscapeRight:
				UnityEngine.Debug.Log ("ScreenOrientation.LandscapeRight");
				break;
			}
		}

		#endregion

		#region Push

		/// <summary>
		/// Sends a push-open ping as a GET query made of the push id (empty if the payload has
		/// none), the device id, the advertising id and an event code. FireAndForgetWWW ignores the
		/// reply.
		/// </summary>
		public void notificationReceivedEvent(Dictionary<string, object> notification)
		{
            UnityEngine.Debug.Log("notificationReceivedEvent: ");

			String Url = TRACKOPENPUSH_URL;
			Url += "?appid=3038";
			Url += "&pushid=" + GSDataUtils.GetString(notification, "pushid", string.Empty);
            Url += "&idfv=" + SystemInfo.deviceUniqueIdentifier;
			Url += "&idfa=" + instance.idfa;
			Url += "&event_cd=OPEN_PUSH";

			FireAndForgetWWW (Url);
		}

		/// <summary>
		/// Registers the push token with the registration endpoint. The request runs in a
		/// coroutine, so this method returns before it completes.
		/// </summary>
		private void HandleSetDeviceTokenURLSync (String deviceToken)
		{
            UnityEngine.Debug.Log("HandleSetDeviceTokenURLSync: " + deviceToken);

			String Url = "http://pushregister.example/register.php";
			Url += "?appid=3038";
			Url += "&udid=" + SystemInfo.deviceUniqueIdentifier;
			Url += "&gcmid=" + deviceToken;

            UnityEngine.Debug.Log (string.Format ("[{0}] - (EtcAndroidPushNotificationService::HandleSetDeviceTokenURLSync()) - Done. Calling URL = {1}", Time.time, Url));

			FireAndForgetWWW(Url);
		}

		// Called after we call GoogleCloudMessaging.register and receive a registration ID successfully.
		public void registrationSucceededEvent(string token)
		{
            UnityEngine.Debug.Log("registrationSucceededEvent: " + token);
			HandleSetDeviceTokenURLSync (token);

			// The token is registered with the endpoint on every success. It is stored, passed to
			// the client and announced in session data only when no token was known yet.
			if (string.IsNullOrEmpty (GameData.instance.deviceToken)) 
			{
				GameData.instance.deviceToken = token;

				// If the client is not ready yet, GSInitComplete passes the stored token on once
				// it is.
				if (SolitaireClient.instance.Inited) 
				{
					SolitaireClient.instance.SetDeviceToken (token);
				}

				// sendSessionData retries every 2 seconds until the client has an id, and sends
				// the token at most once because of tokenSent.
				sendSessionData ();
			}
		}

		// Called after we call GoogleCloudMessaging.register if there is an error while attempting registration.
		public void registrationFailedEvent(string result)
		{
			UnityEngine.Debug.Log("registrationFailedEvent: " + result);
		}
		
		
		// Called after we call GoogleCloudMessaging.unregister and unregistration succeeds.
		public void unregistrationSucceededEvent()
		{
			UnityEngine.Debug.Log("unregistrationSucceededEvent: ");
		}
		
		
		// Called after we call GoogleCloudMessaging.unregister if there is an error while attempting to unregsiter.
		public void unregistrationFailedEvent(string result)
		{
			UnityEngine.Debug.Log("unregistrationFailedEvent: " + result);
		}

		/// <summary>
		/// The coroutine runs on this MonoBehaviour, so a request still in flight stops if this
		/// object is disabled or destroyed.
		/// </summary>
		private void FireAndForgetWWW(String URL)
		{
			// Send Ping to Etc Server
			StartCoroutine(DoFireAndForgetWWW(URL));
		}

		/// <summary>
		/// Yields until the WWW request finishes, then disposes it without reading the response or
		/// any error.
		/// </summary>
		private IEnumerator DoFireAndForgetWWW(String URL)
		{
			WWW wwwObj = new WWW(URL);
			yield return wwwObj;
			wwwObj.Dispose();
			wwwObj = null;
		}

		#endregion

		#region General Events

		void OnApplicationQuit()
		{
			UnityEngine.Debug.Log("OnApplicationQuit");
		}

		void OnApplicationFocus(bool hasFocus)
		{
			UnityEngine.Debug.Log("OnApplicationFocus: " + hasFocus);

			// Ads only regain focus once the backend client is ready.
			if (hasFocus && SolitaireClient.instance.Inited) 
			{
				SolitaireAdManager.instance.regainFocus ();
			}
		}

		void OnApplicationPause(bool pauseStatus)
		{
			UnityEngine.Debug.Log("OnApplicationPause: " + pauseStatus);

		}

		#endregion

		#region Main Game Funcs

		/// <summary>
		/// Updates the last played date.
		/// </summary>
		/// <param name="d">D.</param>
		public void UpdateLastPlayedDate (System.DateTime d)
		{
			IDictionary<string, object> state = SolitaireClient.instance.state;

			// Both dates become integer day numbers. These drive the streak, the daily reset and
			// the daily challenge choice below.
			int prevDate = UserState.lastPlayDate.ToEpochDays ();
			int curDate = d.ToEpochDays ();

			// Check to see if this is the first time played;
			if (UserState.firstTime) 
			{
				// The first play date is the anchor for the daily challenge rotation computed
				// further down.
				UserState.firstPlayDate = d;

				// Initial Coins
				GameAnalytics.NewResourceEvent (GAResourceFlowType.Source, "coins", 50, "start", "new user");

				Dictionary<string, object> eventParams = new Dictionary<string, object> ();
				eventParams ["event_unix_tm"] = DateTime.UtcNow.ToEpochSeconds ();
				eventParams ["item_id"] = "initial_coins";
				eventParams ["amount"] = 50;
				eventParams ["hc_bal"] = com.velvovik.solitaire.data.state.UserState.coins;
				eventParams ["round_id"] = UserState.gamesPlayed;
				eventParams ["currency_cd"] = "coins";
				eventParams ["completion"] = "success";
				
				SolitaireClient.instance.TrackEvent ("GAME_BONUS", eventParams);				

				// Cleared so the first-time bonus event is sent once per user state.
				UserState.firstTime = false;
			} 

			// Example: last play on day 500. Today day 501 adds one to the streak, day 504 resets
			// it to 1, and day 500 (same day) leaves it unchanged.
			if(curDate - prevDate == 1)
			{
				UserState.consecutiveDaysPlayed++;
			}
			else if(curDate - prevDate > 1)
			{
				UserState.consecutiveDaysPlayed = 1;
			}

			// if it is a new day...
			if(curDate != prevDate)
			{
				// On any change of day, today's win and play counters and the daily challenge
				// stars are reset before a new challenge is chosen.
				UserState.wonToday = 0;
				UserState.playedToday = 0;
				DailyChallengeState.starsToday = 0;
				DailyChallengeState.playedToday = 0;

                // The daily challenge list comes from DailyChallengeConfig.decks; anything that is
                // not a List<object> counts as no list.
                List<object> decks = DailyChallengeConfig.decks as List<object>;

				// set the daily challenge
				if( decks != null && decks.Count > 0 )
				{	
					// Index = days since first play, modulo the deck count. Example: first play on
					// day 100, today day 107, 5 decks gives 7 % 5 = 2, so the third entry is used.
					GameData.instance.dailyChallengeId = curDate - UserState.firstPlayDate.ToEpochDays ();
					GameData.instance.dailyChallengeId = GameData.instance.dailyChallengeId % decks.Count;

                    IDictionary<string,object> challenge = decks [GameData.instance.dailyChallengeId] as Dictionary<string,object>; 

					// A challenge entry with no "type" plays as 1-card, and one with no "deck"
					// leaves the deck empty, which the fallback below replaces.
					DailyChallengeState.type = Data.Opt<string> (challenge, "type", "1card");
					DailyChallengeState.deck = Data.Opt<string> (challenge, "deck", string.Empty);
				}

				// this is only the case if there is no daily challengs in gs
				if (DailyChallengeState.deck == string.Empty) 
				{
					// Used when there is no challenge list or the chosen entry had no deck, so a
					// daily challenge always has a deal to play.
					DailyChallengeState.type = "1card";
					DailyChallengeState.deck = "6c7cJdQc3cTh2h8d8s2c6dQhTc9d6s4hTsQd3s7sTdKs4cAs2dJh5s5hKdJs7dKh2s6hQsAd9cAh4d7h5c9hKc3d4s3h8c9s5dJc8hAc";
				}
			}

			// Stored only after the comparisons, so the next call measures against today.
			UserState.lastPlayDate = d;
		}

		/// <summary>
		/// Updates the last challenge played date.
		/// </summary>
		/// <param name="d">D.</param>
		public void UpdateLastChallengePlayedDate (System.DateTime d)
		{
			IDictionary<string, object> state = SolitaireClient.instance.state;

			// Same streak rule as UpdateLastPlayedDate (gap 1 adds one, gap above 1 resets to 1),
			// kept separately for challenge games. startGame calls it for challenge games only.
			int prevDate = DailyChallengeState.lastPlayDate.ToEpochDays ();
			int curDate = d.ToEpochDays ();

			if(curDate - prevDate == 1)
			{
				DailyChallengeState.consecutiveDaysPlayed++;
			}
			else if(curDate - prevDate > 1)
			{
				DailyChallengeState.consecutiveDaysPlayed = 1;
			}

			DailyChallengeState.lastPlayDate = d;
		}

		#endregion

		#region GSInits
		private void GSInit()
		{
            UnityEngine.Debug.Log("GSInit");
			// The bundled "config" and "state" text assets are copied with Instantiate, and their
			// text goes to initClient together with GSInitComplete as the completion callback.
			TextAsset configAsset = (UnityEngine.TextAsset)UnityEngine.Object.Instantiate(Resources.Load("config"));
			TextAsset stateAsset = (UnityEngine.TextAsset)UnityEngine.Object.Instantiate(Resources.Load("state"));

			//Subscribe to client updates
			SolitaireClient.instance.StateSynced += StateSynced;
			// All three handlers are subscribed before initClient, so any sync, config change or
			// connection change during startup reaches them.
			SolitaireClient.instance.ConfigChanged += ConfigChanged;
			SolitaireClient.instance.connectionChanged += connectionChanged;

			//Start the client
			SolitaireClient.instance.initClient( GSInitComplete, configAsset.text, stateAsset.text );

            UnityEngine.Debug.Log("GSInit Started");
		}

		public void GSInitComplete()
		{
            UnityEngine.Debug.Log("GS Inited:" + SolitaireClient.instance.ClientId );

			// Initial the purchase manager
			GameGlobal.purchaseManager.Init();

			// Pushes a token received before the client was ready; registrationSucceededEvent
			// sends one directly only when Inited is already true.
			if (!string.IsNullOrEmpty (GameData.instance.deviceToken)) 
			{
				SolitaireClient.instance.SetDeviceToken (GameData.instance.deviceToken);
			}

			// Make sure orientation is correct before intializin the app. Otherwise call it when we can
			if (orientationGood) 
			{
				// When orientation is not yet good, Update later finds gsInited set with
				// gameLoaded false and runs doStartUp there. It does this only while the rotate
				// tooltip is on screen, closing it first.
				doStartUp ();
			}

			// Set after the possible doStartUp call, so the deferred path in Update stays closed
			// during a direct start.
			gsInited = true;
		}

		public void doStartUp()
		{
			IDictionary<string, object> config = SolitaireClient.instance.config;
			IDictionary<string, object> state = SolitaireClient.instance.state;

			// Turn off the loading panel
			this.loading.gameObject.SetActive (false);

			// Set up tutorial
			UITutorialManager.instance.setActive(TutorialConfig.active);

			// pull out flow
			if (config.ContainsKey ("language")) 
			{
				IDictionary<string, object> languages = config ["language"] as IDictionary<string, object>;

				// An empty saved language is derived once from the system language and saved.
				// Later launches keep that choice even if the system language changes.
				string lang = SolitairePrefs.language;
				if (lang == string.Empty) 
				{
					switch (Application.systemLanguage) {

					case SystemLanguage.German:        lang = "german"; break;
					case SystemLanguage.French:        lang = "french"; break;
					case SystemLanguage.Italian:       lang = "italian"; break;
					case SystemLanguage.Spanish:       lang = "spanish"; break;
					case SystemLanguage.Japanese:      lang = "japanese"; break;
					case SystemLanguage.Russian:       lang = "russian"; break;
					case SystemLanguage.Danish:        lang = "danish"; break;
					case SystemLanguage.Dutch:         lang = "dutch"; break;
					case SystemLanguage.Finnish:       lang = "finnish"; break;
					case SystemLanguage.Swedish:       lang = "swedish"; break;
					case SystemLanguage.Norwegian:     lang = "norwegian"; break;
					case SystemLanguage.Portuguese:    lang = "portuguese"; break;
					case SystemLanguage.Greek:         lang = "greek"; break;
					case SystemLanguage.Turkish:       lang = "turkish"; break;
					case SystemLanguage.Korean:        lang = "korean"; break;
					case SystemLanguage.Arabic:        lang = "arabic"; break;
					case SystemLanguage.ChineseSimplified:        lang = "chinesesimplified"; break;
					case SystemLanguage.Indonesian:    lang = "indonesian"; break;
					case SystemLanguage.Polish:        lang = "polish"; break;
					case SystemLanguage.Hebrew:        lang = "hebrew"; break;
					// Traditional and generic Chinese share the "chinese" key, while Simplified
					// Chinese has its own key.
					case SystemLanguage.Chinese:
					case SystemLanguage.ChineseTraditional:
						lang = "chinese"; break;

					case SystemLanguage.English:
					default:
						lang = "english"; break;
					}
					SolitairePrefs.language = lang;
				}

				// A saved language that the config lacks falls back to English for this load only.
				// The saved preference is not changed.
				if (!languages.ContainsKey(lang)) 
				{
					lang = "english";
				}

				// Checked again because the config may lack "english" too; then no language is
				// loaded.
				if (languages.ContainsKey(lang)) 
				{
					IDictionary<string,object> languagePairs = languages[lang] as IDictionary<string,object>;

					GameDictionary.instance.loadLanguage(languagePairs);				
				}
			}

			// Make sure we send session data with the proper ID
			this.sendSessionData();

			UnityEngine.Debug.Log("Social ID: " + SolitaireClient.instance.client.SocialId );

			// Google Play sign-in, unless an earlier one failed
			if (!UserState.noGPS)
				startGPS ();
	
			// init themes
            ThemeLoader.instance.loadThemes(this.embedThemes);
			// loadThemes runs first so that ThemeState.curTheme refers to a theme in the loaded
			// list.
			ThemeLoader.instance.changeTheme(ThemeState.curTheme);

			// force shift for tiny screens
			if (Utils.isPhone) 
			{
                UnityEngine.Debug.Log("is Phone" );

				// Example: 1080x2280 gives 2.11, above 2.1, so the board is lowered to y 600.
				// 1080x1920 gives 1.78 and leaves the board where it is.
				double screenRatio = 1d * Screen.height / (1d * Screen.width);

                UnityEngine.Debug.Log("screenRatio: " + screenRatio);

				// LG NEXUS 5...
				if (screenRatio > 2.1) 
				{
                    UnityEngine.Debug.Log("adjust position" );
					Vector3 pos = instance.gameBoard.transform.localPosition;
					pos.y = 600f;
					instance.gameBoard.transform.localPosition = pos;
				}
			}				

			instance.gameBoard.bindUI(true);

			// The daily reset and challenge choice run before the achievement check and the first
			// game, so both see today's counters.
			UpdateLastPlayedDate(System.DateTime.Now);

			AchievementManager.instance.checkAchievements();

			this.gameBoard.bindUI(false);

			// Start the Music
			playMusic();

            this.saveUnlockedStickerInfo();
            this.gameBoard.updatePositions();
			this.gameBoard.updateCardSide();
			this.gameBoard.showScoresMoves();

			// Set local notifications
			LocalNotificationsState.setInactivitySchedule();

			// Update Banner state
			SolitaireAdManager.instance.updateBanners ();

			// GS Init Complete
			gameLoaded = true;

			// Fired after gameLoaded is set, so connectionChanged and the rest of the class treat
			// the game as loaded while the trigger runs.
			instance.gameBoard.checkTrigger ("game_launch", null);

			// Show the Win / Lose buttons
			StartCoroutine (gameBoard.fadeInPiles ());

            // The remove-ads panel opens on launch only when showRemoveAds allows it.
            if(showRemoveAds())
            {
                UIRemoveAds._instance.Open();
            }

		}

		/// <summary>
		/// Only a key present in the config's "language" table is applied. It reloads the strings,
		/// refreshes the bottom panel's score and moves labels, saves the preference and logs the
		/// click. An unknown key changes nothing.
		/// </summary>
		public void switchLanguage(string langKey)
		{
			IDictionary<string, object> config = SolitaireClient.instance.config;

			// pull out flow
			if (config.ContainsKey ("language")) 
			{
				IDictionary<string, object> languages = config ["language"] as IDictionary<string, object>;

				if (languages.ContainsKey (langKey)) 
				{
					IDictionary<string,object> languagePairs = languages[langKey] as IDictionary<string,object>;
					
					GameDictionary.instance.loadLanguage(languagePairs);			

					// Redo Bottom Panel
					gameBoard.bottomPanel.updateScore();
					gameBoard.bottomPanel.updateMoves();

					SolitairePrefs.language = langKey;

					Dictionary<string, object> eventParams = new Dictionary<string, object> ();
					eventParams ["item_id"] = "LANGUAGE_SELECT_" + langKey;
					eventParams ["room_id"] = UserState.boxesOpened;
					eventParams ["level_cd"] = ThemeLoader.instance.curTheme.index;

					SolitaireClient.instance.TrackEvent ("APP_ITEM_CLICKED", eventParams);	
				}
			}
		}

		/// <summary>
		/// A saved "gameState" key resumes that game; otherwise a new one starts. isFirstGame is
		/// cleared only afterwards, so the session's first newGame never shows an interstitial.
		/// </summary>
		public void gameBoardShown()
		{          
			// Show the main menu
			if (PlayerPrefs.HasKey("gameState"))
			{
				// Load the current game that we are on
				this.gameData.loadGame();
			}
			else
			{
				// Start a new game
				this.newGame();
			}

			isFirstGame = false;
		}
		#endregion

		#region State / Config Functions

		//StateSynced
		public void StateSynced()
		{
			UnityEngine.Debug.Log("State Updated");

			// A state sync can change unlocks, so achievements are checked again before the theme
			// and music are reconsidered.
			AchievementManager.instance.checkAchievements();

			UnityEngine.Debug.Log("curThemeIndex: " + ThemeLoader.instance.curThemeIndex);
			UnityEngine.Debug.Log("ThemeState.curTheme: " + ThemeState.curTheme);
			// The theme is reloaded only when the synced index differs from the one already
			// showing.
			if(ThemeState.curTheme != ThemeLoader.instance.curThemeIndex)
			{
				ThemeLoader.instance.changeTheme(ThemeState.curTheme);
			}

			this.saveUnlockedStickerInfo();

			// Music restarts only if nothing is playing, so a sync never cuts a track short.
			if(!soundManager.music.isPlaying)
			{
				this.playMusic();
			}

			// Check if we're doing FB sharing
			if (this.facebookConnect.doFacebookConnecting) 
			{
				this.facebookConnect.doFacebookCallback ();
			}
		}

		public void connectionChanged()
		{
			// only update themes once we have a connection...
			if (SolitaireClient.instance.isConnected) 
			{
				// Theme updates wait until doStartUp has loaded the themes; a connection made
				// before then is ignored here.
				if(gameLoaded)
				{
					ThemeLoader.instance.updateThemes();
				}
			}
		}

		/// <summary>
		/// Reapplies remote config: strings for the saved language, banners and themes. Unlike
		/// connectionChanged, this does not wait for gameLoaded.
		/// </summary>
		public void ConfigChanged()
		{
			UnityEngine.Debug.Log("Config Updated");

			this.saveUnlockedStickerInfo();

			IDictionary<string, object> config = SolitaireClient.instance.config;

			if (config.ContainsKey ("language")) 
			{
				IDictionary<string, object> languages = config ["language"] as IDictionary<string, object>;

				// If the saved language is missing from the new config, the strings already loaded
				// stay in place.
				if (languages.ContainsKey (SolitairePrefs.language)) 
				{
					IDictionary<string,object> languagePairs = languages[SolitairePrefs.language] as IDictionary<string,object>;
					
					GameDictionary.instance.loadLanguage(languagePairs);				
				}
			}

            UnityEngine.Debug.Log("Show Banners: " + AdConfig.showBanners );
			SolitaireAdManager.instance.updateBanners ();

			ThemeLoader.instance.updateThemes();
		}
		#endregion

		#region Orientation

		private void checkRotation()
		{
			// The message follows the system language, not the saved preference, because doStartUp
			// has not loaded any language yet when this first runs.
			string msg = string.Empty;
			switch (Application.systemLanguage) 
			{
			case SystemLanguage.German:        
				msg = "Drehe bitte dein Gerät."; 
				break;
			case SystemLanguage.French:        
				msg = "Merci de faire pivoter l'appareil."; 
				break;
			case SystemLanguage.Italian:       
				msg = "Ruota il dispositivo."; 
				break;
			case SystemLanguage.Spanish:       
				msg = "Gira el dispositivo."; 
				break;
			case SystemLanguage.ChineseSimplified:        
			case SystemLanguage.ChineseTraditional:       
			case SystemLanguage.Chinese:       
				msg = "請旋轉裝置。"; 
				break;

			case SystemLanguage.English: 
			default:
				msg = "Please rotate the device."; 
				break;
			}

			// For tables force landscape
			if (!Utils.isPhone) 
			{
				// Tablets reject both portrait orientations. Every other value, landscape or
				// otherwise, counts as good.
				switch (Screen.orientation) 
				{
				case ScreenOrientation.Portrait:
				case ScreenOrientation.PortraitUpsideDown:
					this.gameBoard.showToopTip(string.Empty, msg);
					// While this stays false, Update calls checkRotation again each frame, which
					// shows the tooltip again each time.
					orientationGood = false;
					break;
				default:
					orientationGood = true;
					break;
				}
			}
			else
			{
				switch (Screen.orientation) 
				{
				case ScreenOrientation.LandscapeRight:
				case ScreenOrientation.LandscapeLeft:
					this.gameBoard.showToopTip(string.Empty, msg);
					orientationGood = false;
					break;
				default:
					orientationGood = true;
					break;
				}
			}
		}
		#endregion

		// Update is called once per frame
		void Update () 
		{
			// throw up orientation message if needed
			if (currentOrientation != Screen.orientation) 
			{
				// Only a change of orientation repositions the board; the stored copy is updated
				// right after.
				this.gameBoard.updatePositions ();
				currentOrientation = Screen.orientation;
			}
			// The check runs only while orientation is bad. The second test then returns before
			// any game logic, client update or timer work.
			if (!orientationGood) 
			{
				checkRotation ();
			}
			if (!orientationGood) 
			{
				return;
			}

			// do the deferred board show.
			if (!gameLoaded && gsInited && gameBoard.toolTip.gameObject.activeInHierarchy) 
			{
				// The deferred startup closes the rotate tooltip and runs doStartUp half a second
				// later.
				gameBoard.toolTip.close ();
				LeanTween.delayedCall (this.gameObject, 0.5f, doStartUp);
			}

			// Win animations keep running after the game stops, because they play while no game is
			// active.
			updateWinAnims ();

			tapTimer += Time.deltaTime;

			// The backend client is ticked with frame time, and only while orientation is good.
			SolitaireClient.instance.Update( Time.deltaTime );

			// Restarts music once the scheduled time passes; playMusic resets fMusicTimer to -1
			// first, which stops repeats.
			if(fMusicTimer > 0 && Time.realtimeSinceStartup > fMusicTimer)
			{
				this.playMusic();
			}

			// update the game time timer
			if (gameData.isPlaying && gameData.isGameActive) 
			{
				// Update the game data first
				this.gameData.time += Time.deltaTime;

				// Game is playing, update timer
				this.timerUpdate += Time.deltaTime;
				// Example: with a delay of 5 and 60 fps, about 5.02 seconds build up before one
				// updateTime call flushes them and the counter returns to zero.
				if (this.timerUpdate > SolitaireClient.instance.updateTimerDelay )
				{
					SolitaireStats.updateTime( timerUpdate );
					this.timerUpdate = 0f;
				}
				this.gameBoard.updateTime();

				// check for end game conditions if the deck if empty
				if (this.gameData.deck.isEmpty) 
				{
					// aceUp stays true only if all four foundations hold at least 13 cards, so
					// every card has been placed.
					bool aceUp = true;
					for (int i = 0; i < 4; i++) 
					{
						if (this.gameBoard.foundationCards [i].uiCards.Count < 13) 
						{
							aceUp = false;
						}
					}
					// During auto-complete the tweens are still landing cards. The last tween
					// clears isAutoComplete, and a later frame then finds the full foundations.
					if (!this.gameData.isAutoComplete) 
					{
						// check for game over
						if (aceUp) 
						{
							// Time bonus
							int time = (int)instance.gameData.time;
							// The elapsed time is floored at minTime, which bounds the division.
							// Example: if scoreBonus were 700000, a 350-second win would add 2000
							// points, and a 10-second win with minTime 30 would add 23333.
							time = Mathf.Max (time, gameData.minTime);
							// points keeps the score from before the time bonus; showGameOver
							// shows both it and the bonus.
							this.gameData.points = this.gameData.score;

							if(this.gameData.currentGameType == SCORING.STANDARD)
							{
								// Integer division, so the bonus is rounded down; only standard
								// scoring gets one.
								this.gameData.timeBonus = this.gameData.scoreBonus / time;
								this.addScore (this.gameData.timeBonus);
							}

							this.gameOver ();

							// Flushes the last partial interval, so stats include the full game
							// time.
							SolitaireStats.updateTime( timerUpdate );
							this.timerUpdate = 0f;
						} 
						// Check to see if all we have left are the facedown cards in the tableau to auto flip over
						else if (this.gameBoard.wasteCards.uiCards.Count == 0) 
						{
							// canFlip stays true only when no tableau card is face down. Then the
							// auto-complete offer shows, and it is shown again on each frame the
							// condition holds.
							bool canFlip = true;
							for (int i = 0; i < 7; i++) 
							{
								for (int j = 0; j < this.gameBoard.tableauCards [i].uiCards.Count; j++) 
								{
									if(!this.gameBoard.tableauCards[i].uiCards[j].card.visible)
									{
										canFlip = false;
									}
								}
							}
							if (canFlip) 
							{
								this.gameBoard.showAutoComplete(true);
							}
						}

					} 
				} 
			} // end if game is active check
		}

		public void log(string log)
		{
		}

		public void OnNewGame()
		{
			newGame ();

			gameBoard.bindUI (false);
		}

		/// <summary>
		/// Outside Vegas scoring the score never drops below 0. Example: score 5 plus -15 gives 0,
		/// while under Vegas it gives -10. In cumulative Vegas the running total is mirrored into
		/// stats.
		/// </summary>
		public void addScore(int points, bool showScoreGained = true)
		{
			if (SolitairePrefs.scoringMode != SCORING.VEGAS) 
			{
				this.gameData.score = Mathf.Max (this.gameData.score + points, 0);
			} 
			else 
			{
				this.gameData.score += points;

				if (SolitairePrefs.vegasCumulative) 
				{
					SolitaireStats.vegasCumulativeScore = this.gameData.score;
				}
			}

			// Track how many points the user has gained since their last deck turn
			if (points > 0) {
				// Only gains count, because turnCard treats a full pass through the deck with no
				// gain as no progress.
				this.gameData.pointsGainedSinceLastTurn += points;
			}

			if (showScoreGained) 
			{
				this.gameBoard.animateScore (points);
			} 
			else 
			{
				this.gameBoard.updateScore ();
			}
		}

		/// <summary>
		/// Undo, deck turns and each auto-completed card all come through here, so each counts as a
		/// move.
		/// </summary>
		public void incMoves()
		{
			this.gameData.moves++;
			instance.gameBoard.updateMoves ();
		}

		public void clear()
		{
			gameData.clear ();
			instance.gameBoard.clear ();
		}

		/// <summary>
		/// Challenge games replay through a video ad placement named for the challenge kind. The ad
		/// manager handles what follows. Regular games redeal the last deck with replay set.
		/// </summary>
		public void replayGame()
		{
			if (gameData.isChallengeGame) 
			{
				if(gameData.isThemeChallengeGame)
				{
					SolitaireAdManager.instance.showVideoAd( "Replay TC", true );
				}
				else
				{	
					SolitaireAdManager.instance.showVideoAd( "Replay DC", true );
				}
			} 
			else 
			{
				// replay makes newGame keep the given deck and skip the easy-deck choice.
				this.newGame ( gameData.lastDeck, true );
			}
		}

		/// <summary>
		/// An empty deck without replay means a regular game with a random or starter deal. The
		/// same deck with replay means a regular replay. A non-empty deck without replay means a
		/// challenge, with type choosing the draw count.
		/// </summary>
		public void newGame(string deck = "", bool replay = false, string type = "", bool themeChallenge = false, int theme = -1, int id = -1 )
		{
			UnityEngine.Debug.Log("new Game");

			UICard card = null;

			// Kill animations
			killWinAnimations ();

			// if the old game was in play, well log off as an incomplete
			if (gameData.isPlaying && gameData.isGameActive) 
			{
				// An active game is closed as a quit first, so its ROUND_END analytics go out
				// before the board is cleared.
				UnityEngine.Debug.Log ("retire");
				this.retire ();
			}
			// The game end animation was the only way to get here.
			else if( isGameOverAnim )
			{
                // Cards left on a win animation layer go back to the pool. Those already parented
                // under UICardManager are skipped, so no card is added twice.
                for (int i = 0; i < cards.Count; i++)
                {
                    card = cards[i];
                    
                    if( card.transform.parent != UICardManager.instance.transform )
                    {
                        UICardManager.instance.addCard(card);
                    }
                }
			}

			// Check to see if Achievement tracking needs to be set up
			if (AchievementState.getPlayed(gameData.gameType) == 0 && UserState.gamesPlayed > 0) 
			{
				AchievementManager.instance.playGame (gameData.gameType);
			}

			//Clear game data
			this.clear();

            //Set game data
			gameData.isPlaying = true;
            gameData.isNewGame = true;
			gameData.wonLastGame = false;

			//Reset Game Over Screen
			this.gameBoard.showGameOver (false, 0, 0, 0, 0, 0);

			// Reset Autocomplete
			this.gameBoard.showAutoComplete (false);

			// Create Deck
			if (deck == string.Empty || replay) 
			{
				// On a replay the given deck is kept. Otherwise processEasyDeck may pick a starter
				// deck, and its result, possibly empty, goes to createDeck.
				if (!replay) 
				{
					deck = processEasyDeck ();
				}

				// Reset Game Type
				if (SolitairePrefs.vegasCumulative)  
				{
					// vegasCumulative is checked before the scoring mode, so it sets the game type
					// by itself. The cumulative score step below still applies only under Vegas
					// scoring.
					gameData.gameType = "vegasCumulative";
				}
				else if (SolitairePrefs.scoringMode == SCORING.VEGAS) 
				{
					if (SolitairePrefs.cardsTurned == 1)
						gameData.gameType = "1cardvegas";
					else
						gameData.gameType = "3cardvegas";
				} 
				else if (SolitairePrefs.cardsTurned == 1) 
				{
					gameData.gameType = "1card";
				} 
				else 
				{
					gameData.gameType = "3card";
				}

				// If this is vegas we need to set the number of decks
				if (SolitairePrefs.scoringMode == SCORING.VEGAS) 
				{
					// #decks
					gameData.limitedDecks = SolitairePrefs.cardsTurned - 1;
				}

				gameData.currentGameType = SolitairePrefs.scoringMode;
				gameData.currentCardTurn = SolitairePrefs.cardsTurned;
				gameData.isChallengeGame = false;
			} 
			// Challenge Deck
			else 
			{
				gameData.isChallengeGame = true;
				gameData.isThemeChallengeGame = themeChallenge;
				if(themeChallenge)
				{
					gameData.themeChallengeID = id;
					gameData.themeChallengeTheme = theme;
				}

				// "1card" and "1Card" both mean draw one; any other type string plays as draw
				// three.
				if (type == "1card" || type == "1Card") 
				{
					gameData.currentCardTurn = 1;
					gameData.gameType = "1cardChallenge";
				} 
				else 
				{
					gameData.currentCardTurn = 3;
					gameData.gameType = "3cardChallenge";
				}

				gameData.isChallengeGame = true;
				// Challenges always use standard scoring, whatever the player's scoring preference
				// is.
				gameData.currentGameType = SCORING.STANDARD;				

				// Challenge games are counted as started here, during newGame. Regular games do
				// not call startGame from this method.
				startGame ();
			}

			// Deal with Vegas scoring mode
			if (gameData.currentGameType == SCORING.VEGAS) 
			{
				if (SolitairePrefs.vegasCumulative) 
				{
					// The starting stake is added to the running total, and that total becomes
					// this game's score. Example: if the total were 100 and startVegasScore -52,
					// both become 48.
					gameData.score = SolitaireStats.vegasCumulativeScore = SolitaireStats.vegasCumulativeScore + gameData.startVegasScore;
				}
				else
				{
					gameData.score = gameData.startVegasScore;
				}
			} 
			else 
			{
				gameData.score = 0;
			}
			// startScore is the baseline that Vegas coin rewards and the results panel measure
			// gains from.
			gameData.startScore = gameData.score;

			// Set up deck
			gameData.createDeck (deck);

			// gen hints
			this.getHints ();

			gameBoard.bindUI (true);
			gameBoard.updateScore ();
			gameBoard.updateMoves ();
			gameBoard.updateTime ();
			gameBoard.updateWasteCard ();

			// save the game
			gameData.saveGame ();

            UnityEngine.Debug.Log("New Game - Process Deal");

			// First game of session... no ad, to avoid being kicked from der store
			if (!isFirstGame && !gameData.isChallengeGame && UserState.showAds)
			{
                UnityEngine.Debug.Log("New Game - Show Ad");
                // showInterstitial returning false means no ad was shown, so the deal starts at
                // once. When it returns true, this method does not deal.
                if (!SolitaireAdManager.instance.showInterstitial("NewGame")) 
				{
					processDeal();
				}
			} 
			else 
			{
				processDeal();
			}
		}

		/// <summary>
		/// Returns a starter deck while the player still qualifies for easy deals, otherwise an
		/// empty string.
		/// </summary>
		public string processEasyDeck()
		{
			string deck = string.Empty;

			List<object> starterDecks = GSDataUtils.GetArray( SolitaireClient.instance.config as Dictionary<string, object>, "starter", null ); 

			int easyGameCount = Data.Opt<int>( SolitaireClient.instance.config, "starterEasyCount", 5);  // game and stat counter
			int easyGameDaily = Data.Opt<int>( SolitaireClient.instance.config, "dailyEasyCount", 2); // not stat orund wee stored (user state)

			// Select a starter deck to force an easier game to play
			if (starterDecks != null && starterDecks.Count > 0) 
			{
				// A starter deck is drawn at random on every call and kept in startingDeck, even
				// when the win counts below do not allow it.
				int deckNum = UnityEngine.Random.Range (0, starterDecks.Count);
				gameData.startingDeck = starterDecks [deckNum].ToString ();

				// Example with the defaults 5 and 2: 3 total wins gets an easy deal. With 10 total
				// wins and 1 win today it still does. With 10 total and 2 today it does not.
				if ((easyGameCount > (SolitaireStats.game1Card.gamesWon + SolitaireStats.game3Card.gamesWon)) || easyGameDaily > UserState.wonToday) 
				{
					if (gameData.startingDeck != string.Empty) 
					{
						deck = gameData.startingDeck;
						// Cleared after use, so the chosen starter is not applied twice.
						gameData.startingDeck = string.Empty;
					}
				}
			}

			return deck;
		}

		#region Win Anims

		/// <summary>
		/// Kills the theme animation early if it has been played.
		/// </summary>
		public void killAnimations()
		{
			// Removes only the one-shot theme animation; the looping one is handled in
			// startAnimations.
			if (themeAnimation != null) 
			{
				Destroy (themeAnimation);
				themeAnimation = null;
			}
		}

		/// <summary>
		/// Replaces the looping theme animation with the one at the theme's "loop" index (-1 means
		/// none), then spawns a random one-shot through checkAnimations.
		/// </summary>
		public void startAnimations()
		{
			IDictionary<string, object> animations = ThemeLoader.instance.curTheme.animationsUnlocked();

			if (themeAnimationLooped != null) 
			{
				Destroy (themeAnimationLooped);
				themeAnimationLooped = null;
			}

			if (animations != null) 
			{
				List<object> randoms = GSDataUtils.GetArray (animations as Dictionary<string, object>, "random", null);
				// An animations table without "loop" gets -1, so no looped animation is created.
				int loop = Data.Opt<int> (animations, "loop", -1);
				float delay = Data.Opt<float> (animations, "delay", 0f);

				if (loop != -1) 
				{
					themeAnimationLooped = GameObject.Instantiate (ThemeLoader.instance.curTheme.animations [loop]);
					themeAnimationLooped.transform.SetParent (gameBoard.animationLayer.transform);
					themeAnimationLooped.transform.localPosition = Vector3.zero;
					themeAnimationLooped.transform.localScale = Vector3.one;
				}
			}

			// Runs even when the theme has no unlocked animations, so the old one-shot animation
			// is still removed.
			checkAnimations ();
		}

		/// <summary>
		/// Checks the animations.
		/// </summary>
		public void checkAnimations()
		{
			IDictionary<string, object> animations = ThemeLoader.instance.curTheme.animationsUnlocked ();

			// Destroy animation if it exists
			killAnimations ();

			// StopCoroutine by name stops only coroutines started by name. updateAnimation starts
			// playAnimation that way, so a pending delayed respawn is cancelled.
			this.StopCoroutine ("playAnimation");

			if (animations != null) 
			{
				List<object> randoms = GSDataUtils.GetArray (animations as Dictionary<string, object>, "random", null);
				float delay = Data.Opt<float> (animations, "delay", 0f);

				if (randoms != null) 
				{
					// Picks one entry of the "random" list at random. That entry's value, not its
					// position, indexes the theme's animations array.
					int randomIndex = UnityEngine.Random.Range (0, randoms.Count);
					int animationIndex = Convert.ToInt32(randoms [randomIndex]);
					
					themeAnimation = GameObject.Instantiate (ThemeLoader.instance.curTheme.animations [animationIndex]);
					themeAnimation.transform.SetParent (gameBoard.animationLayer.transform);
					themeAnimation.transform.localPosition = Vector3.zero;	
					themeAnimation.transform.localScale = Vector3.one;
				}
			}
		}

		/// <summary>
		/// Removes the current one-shot animation now and respawns one after the delay.
		/// checkAnimations can cancel that delayed respawn.
		/// </summary>
		public void updateAnimation(float delay)
		{
			killAnimations ();

			// Started by string so that checkAnimations' StopCoroutine("playAnimation") can find
			// it.
			StartCoroutine ("playAnimation", delay);
		}

		private IEnumerator playAnimation (float delay)
		{
			yield return new WaitForSeconds (delay);

			this.checkAnimations ();
		}
		#endregion

		public void startGame()
		{
			// Counts the game as played in stats and in today's counters. Challenge games count
			// toward the challenge counters and streak instead of the regular daily count.
			SolitaireStats.updatePlayed();

			this.gameData.isNewGame = false;

			if (!this.gameData.isChallengeGame) 
			{
				UserState.playedToday += 1;
			} 
			else 
			{
				DailyChallengeState.playedToday++;

				UpdateLastChallengePlayedDate(System.DateTime.Now);
			}

			UserState.gamesPlayed++;

			Dictionary<string, object> eventParams = new Dictionary<string, object> ();

			// room_id is "<theme name>_<challenge id>" for theme challenges, "daily_<id>" for
			// daily challenges and the current theme's name otherwise. sendGameOverAnalytics uses
			// the same rule.
			if (GameData.instance.isThemeChallengeGame) 
			{
				ThemeData theme = ThemeLoader.instance.getThemes [GameData.instance.themeChallengeTheme];

				eventParams ["room_id"] = theme.name + "_" + GameData.instance.themeChallengeID;
			}
			else if( GameData.instance.isChallengeGame )
			{
				eventParams ["room_id"] = "daily_" + GameData.instance.dailyChallengeId;
			}
			else
			{
				eventParams ["room_id"] = ThemeLoader.instance.curTheme.name;
			}


			eventParams ["level_cd"] = UserState.boxesOpened;
			eventParams ["hc_bal"] = com.velvovik.solitaire.data.state.UserState.coins;
			eventParams ["round_id"] = UserState.gamesPlayed;
			eventParams ["sequence_id"] = gameData.lastDeck;

			SolitaireClient.instance.TrackEvent ("ROUND_START", eventParams);

			Dictionary<string, object> fbParams = new Dictionary<string, object> ();
			fbParams ["round_id"] = UserState.gamesPlayed;
			fbParams ["type"] = this.gameData.currentGameType;
			fbParams ["deck"] = this.gameData.lastDeck;

			// The same round id, scoring type and deck are sent to the Facebook SDK as an app
			// event.
			FB.LogAppEvent ("GameStarted", null, fbParams);
		} 

		public void processDeal()
		{
			UnityEngine.Debug.Log ("processDeal");

			// isDealing is set only after all tweens are scheduled and cleared by dealDone, so a
			// second call during a deal does nothing.
			if (this.gameData.isDealing) 
			{
				return;
			}

			// Dealing
			gameData.playDeal();

			UICard uiCard = null;
			int delay = 0;

			// The deal starts 200 units beside the deck, on the side given by the handedness
			// setting.
			Vector3 dealPoint = gameBoard.uiDeck.transform.position;
			gameBoard.uiDeck.gameObject.SetActive (false);

			if (SolitairePrefs.isRightHand) 
			{
				dealPoint += new Vector3 (200f, 0f, 0f);
			} 
			else 
			{
				dealPoint -= new Vector3 (200f, 0f, 0f);
			}

			// With a 50% chance the start point moves to dealLocation instead. Only x and y are
			// taken; z stays the deck's.
			float rand = UnityEngine.Random.Range(0,100);
			if(rand < 50f)
			{
				dealPoint.x = dealLocation.transform.position.x;
				dealPoint.y = dealLocation.transform.position.y;
			}

			// First pass create all cards
			for (int i = 0; i < 7; i++) 
			{
				// The standard tableau deal, done row by row. Row i gives one card to each column
				// from i to 6, so 7+6+...+1 = 28 cards. Only the first card of each row (i == j)
				// is face up, which leaves one face-up card on top of each column.
				for (int j = i; j < 7; j++) 
				{
					uiCard = UICardManager.instance.getCard ();
					uiCard.card = this.gameData.deck.dealCard ();

					this.gameBoard.tableauCards [j].addCard (uiCard, i == j); 
					this.gameBoard.tableauCards [j].bindUI (false);

					// The final parent and position are read after addCard has laid the card out,
					// so the tween can return it exactly there.
					uiCard.data.parent = uiCard.transform.parent;
					uiCard.data.endPosition = uiCard.transform.position;
					uiCard.data.startPosition = dealPoint;
				}
			}

			// save the game state incase we close the game.
			gameData.saveGame ();

			// Second pass - tween it
			for (int i = 0; i < 7; i++) 
			{
				for (int j = i; j < 7; j++) 
				{
					// Card i of column j is the one dealt in row i, so the tweens run in the same
					// row-by-row order as the deal. Each card moves to cardLayer so it draws above
					// the board while flying.
					uiCard = gameBoard.tableauCards [j].uiCards [i];
					uiCard.transform.SetParent(gameBoard.cardLayer.transform);
					// Only row 6 has a single card, column 6 at index 6, so exactly one tween is
					// marked last. Each card starts 75 ms after the one before; the 28th begins at
					// 27 × 75 = 2025 ms.
					this.processDealCard (uiCard.data, delay, i == 6 && j == gameBoard.tableauCards [j].uiCards.Count - 1);
					delay += 75;
				}
			}

			// Set after scheduling, so the guard at the top covers the whole flight until dealDone
			// clears it.
			this.gameData.isDealing = true;
		}

		private void processDealCard(TweenData tweenData, int delay, bool last)
		{
			// The card starts at the deal point but stays hidden until its delayed tween first
			// updates. During the delay it does not show sitting at the deal point.
			tweenData.uiCard.transform.position = tweenData.startPosition;
			tweenData.last = last;

			// The OnUpdate callback below turns the card back on once its tween starts.
			tweenData.uiCard.gameObject.SetActive (false);

			// A 0.4-second ease-in move. On completion the card returns to its recorded tableau
			// parent, and the card marked last calls dealDone.
			LeanTween.move(tweenData.uiCard.gameObject, tweenData.endPosition, 0.4f)
				.setDelay(delay/1000f)
				.setEase( LeanTweenType.easeInCubic )
				.setOnUpdateParam( tweenData )
				.setOnUpdate((float value, object p) => { TweenData data = (TweenData)p; data.uiCard.gameObject.SetActive(true); })
				.setOnCompleteParam( tweenData )
				.setOnComplete((object p) => { TweenData data = (TweenData)p; data.uiCard.transform.SetParent(data.parent); if(data.last) { instance.dealDone();} ; }, tweenData);
		}

		public void dealDone()
		{
			// Clearing isDealing lets processDeal run again, and the deck reappears now that every
			// card has landed.
			instance.gameData.isDealing = false;

			gameBoard.uiDeck.gameObject.SetActive (true);

			// newGame asked for hints before the deal laid any card
			getHints ();

            // The first tutorial step is shown only when neither the profile nor the settings
            // panel is open.
            if(!this.gameBoard.profilePanel.isActiveAndEnabled && !this.gameBoard.settingsPanel.isActiveAndEnabled)
            {
                UITutorialManager.instance.showStep("FIRST_SCREEN_1");
            }
		}

		public void undoMove()
		{
			UICard uiCard = null;

			// Hint ghost cards are removed first because the board is about to change.
			instance.cancelHints ();

			// With no history the board is untouched, but the undo sound, the save and the new
			// hint list still happen below.
			if (gameData.history.Count > 0) 
			{
				HistoryEvent history = gameData.history [gameData.history.Count - 1];
				gameData.history.Remove (history);

				// undo the move
				switch (history.type) 
				{
				// We turned cards over
				case "deck":
					// An empty waste means the last deck event was a recycle, which was recorded
					// with a count of 0. The whole deck is dealt back onto the waste face up.
					if( gameBoard.wasteCards.uiCards.Count == 0 )
					{
						while(!gameData.deck.isEmpty)
						{	
							uiCard = UICardManager.instance.getCard();
							uiCard.card = gameData.deck.dealCard();
							gameBoard.wasteCards.addCard(uiCard, true);
						}
					}
					else
					{
						// Cards come off the waste top first and each goes on top of the deck.
						// Example: A, B, C dealt with C on top come back as C, then B, then A. A
						// is left on top of the deck, so the next turn deals A, B, C again.
						for(int i = 0; i < history.count; i++)
						{	
							int index = gameBoard.wasteCards.uiCards.Count - 1;
							uiCard = gameBoard.wasteCards.uiCards[index];
							gameBoard.wasteCards.uiCards.RemoveAt(index);

							gameData.deck.insertAtTop(uiCard.card);
							UICardManager.instance.addCard(uiCard);
						}
					}

					this.addScore(gameData.undoPoints);
					break;

				case "move":
					// A card taken from a foundation leaves nothing to turn back over. For a
					// tableau source, a card that the move had turned face up (history.turned) is
					// turned face down again.
					if( history.oldOwner.isFoundation )
					{
						// Nada
					}
					else if( history.oldOwner.isTableau )
					{
						if( history.turned && history.oldOwner.uiCards.Count > 0 )
						{
							history.oldOwner.uiCards[ history.oldOwner.uiCards.Count - 1].card.visible = false;
							history.oldOwner.uiCards[ history.oldOwner.uiCards.Count - 1].bindUI(false);
						}
					}

					// newPosition is the index where the moved card landed in its new owner. The
					// list removeCards returns is used for scoring and then goes back to the old
					// owner.
					uiCard = history.newOwner.uiCards[history.newPosition];

					List<com.velvovik.solitaire.ui.UICard> removedCards = history.newOwner.removeCards(uiCard);

					if( history.newOwner.isFoundation )
					{
						// With per-card scoring, the penalty scales with the number of cards
						// moved. Example: 3 cards with undoPoints of -2 give -6. Without it, the
						// flat value applies once.
						if(gameData.undoPerPoint)
						{
							this.addScore(removedCards.Count * gameData.undoFoundationPoints);
						}
						else
						{
							this.addScore(gameData.undoFoundationPoints);
						}
					}
					else
					{
						if(gameData.undoPerPoint)
						{
							this.addScore(removedCards.Count * gameData.undoPoints);
						}
						else
						{
							this.addScore(gameData.undoPoints);
						}
					}

					// Cards go back to the collection they came from, after the score for the undo
					// has been applied.
					history.oldOwner.addCards(removedCards);

					break;
				}

				// increase the undo counters
				this.incMoves ();

				// redo the board
				gameBoard.bindUI (true);
				gameBoard.updateScore ();
				gameBoard.updateMoves ();
			}

			// plays a sound
			instance.gameData.playUndo();

			// save it
			gameData.saveGame ();

			// Calc new hints
			instance.getHints ();
		}

		public void turnCard()
		{
			// Hint ghosts are cleared because the deck and waste are about to change.
			instance.cancelHints ();

			UICard uiCard = null;

			// The number turned is capped by the cards left. Example: three-card draw with 2 left
			// turns 2.
			int count = Mathf.Min (gameData.currentCardTurn, gameData.deck.getSize ());

			// Make sure there are cards
			gameData.isGameActive = true;

			// isGameActive was just set, so even a turn that does nothing starts the game clock
			// that Update advances.
			if (gameData.deck.isEmpty && gameBoard.wasteCards.uiCards.Count == 0) 
			{
				return;
			}

			// Vegas mode
			if (gameData.currentGameType == SCORING.VEGAS && gameData.deck.isEmpty && gameData.limitedDecks == gameData.curDecksTurned)
			{
				// Do nothing... at the end
				return;
			}
			else if (gameData.deck.isEmpty ) 
			{				

				// The waste is emptied from its bottom (index 0), so the deck gets the cards back
				// in the order they were turned. After each removal, the new bottom card is
				// reparented onto the waste collection's transform.
				while(gameBoard.wasteCards.uiCards.Count > 0)
				{
					uiCard = gameBoard.wasteCards.uiCards[0]; 
					gameBoard.wasteCards.uiCards.RemoveAt (0); // pop it out
					
					// Only reparents when a card remains to become the new bottom of the waste.
					if (gameBoard.wasteCards.uiCards.Count > 0) 
					{
						gameBoard.wasteCards.uiCards [0].transform.SetParent (gameBoard.wasteCards.transform);
					}
					
					gameData.deck.addCard(uiCard.card);
					UICardManager.instance.addCard(uiCard);
				}


				// Let the Achievement Stat know that another deck was played through
				if (gameData.curDecksTurned == 0 && AchievementState.getPlayed (gameData.gameType) > 0) 
				{
					AchievementManager.instance.playGame (gameData.gameType);
				}

				gameData.curDecksTurned ++;

				// Show a message every X decks to start a new game
				if (gameData.currentGameType != SCORING.VEGAS) 
				{
					// A pass with no points gained adds to the no-progress count; any gain resets
					// it. With the default limit of 2, the second pass in a row with no gain
					// brings up the new-game prompt.
					if (gameData.pointsGainedSinceLastTurn == 0) 
					{
						gameData.decksTurnedNoPoints++;
					} 
					else 
					{
						gameData.decksTurnedNoPoints = 0;
					}

					// The limit comes from config key "decksTurnedNoPoints" and defaults to 2.
					int maxDecksTurnedNoPoints = Data.Opt<int> (SolitaireClient.instance.config, "decksTurnedNoPoints", 2);
					if (gameData.decksTurnedNoPoints >= maxDecksTurnedNoPoints) 
					{
						// Yes closes this game as a quit and starts a new one; No does nothing.
						gameBoard.showYesNo (delegate {
							retire ();
							newGame ();
						}, delegate {
						}, GameDictionary.instance.getKey ("TEXT_NEW_GAME"), GameDictionary.instance.getKey ("TEXT_NEWGAME_POPUP"), GameDictionary.instance.getKey ("TOOLTIP_SETTINGS_YES"), GameDictionary.instance.getKey ("TOOLTIP_SETTINGS_NO"));

						gameData.decksTurnedNoPoints = 0;
					}

					// Reset every pass, so each pass is judged on its own gains.
					gameData.pointsGainedSinceLastTurn = 0;
				}

				// For Vegas were at the end
				if (gameData.currentGameType == SCORING.VEGAS && gameData.limitedDecks == gameData.curDecksTurned) 
				{
					// do nothing
				}
				else
				{
					// The recycle score applies except on the final allowed Vegas pass.
					this.addScore(gameData.wastePoints);
				}
				// A recycle is recorded with count 0, and undoMove then takes its empty-waste
				// branch.
				count = 0;

				// A recycle plays the undo sound rather than the flip sound.
				instance.gameData.playUndo();  
			}
			else
			{
				// set to non-release
				UICard.canClick = false;

				// Clicks are blocked while cards fly. With animation off they are unblocked right
				// away below.
				List<UICard> cardSet = new List<UICard>();
				for (int i = 0; i < count; i++) 
				{
					uiCard = UICardManager.instance.getCard();
					uiCard.card = gameData.deck.dealCard();

					// A pooled card should come back with no owner and no old parent; otherwise an
					// error is only logged.
					if(uiCard.owner != null || uiCard.oldParent != null)
					{
						UnityEngine.Debug.Log("Error");
					}

					uiCard.data.oldOwner = instance.gameBoard.uiDeck.gameObject;
					uiCard.data.startPosition = instance.gameBoard.uiDeck.transform.position;

					gameBoard.wasteCards.addCard (uiCard, true);
					cardSet.Add(uiCard);
				}
				gameBoard.wasteCards.bindUI (false);

				// Animate
				if (SolitairePrefs.animationSpeed != ANIM_SPEED.OFF) 
				{
					// Every end position is read before any card moves to cardLayer, so each comes
					// from the finished waste layout.
					for (int i = 0; i < count; i++) 
					{
						uiCard = cardSet[i];
						uiCard.data.parent = uiCard.transform.parent;
						uiCard.data.endPosition = uiCard.transform.position;
					}

					for (int i = 0; i < count; i++) 
					{
						uiCard = cardSet[i];
						uiCard.transform.SetParent(instance.gameBoard.cardLayer.transform);
						// FAST tweens take 0.15 s and NORMAL 0.4 s. Any other speed that is not
						// OFF leaves the cards where the layout put them, without a tween.
						switch (SolitairePrefs.animationSpeed) 
						{
						case ANIM_SPEED.FAST:
							uiCard.tweenCard (uiCard.data, 0, 0.15f);
							break;
						case ANIM_SPEED.NORMAL:
							uiCard.tweenCard (uiCard.data, 0, 0.4f);
							break;
						}
					}
				} 
				else 
				{
					// With animation off, cards land at once, so clicks are allowed again
					// immediately.
					UICard.canClick = true;
				}

				gameData.playFlipSound ();
			}

			// Move counter
			this.incMoves();

			getHints ();

			// record the event
			HistoryEvent historyEvent = new HistoryEvent ();
			// The "deck" event records how many cards were turned; undoMove reverses exactly that
			// many.
			historyEvent.type = "deck";
			historyEvent.count = count;
			gameData.addHistoryEvent (historyEvent);

			// save it
			gameData.saveGame();

			// redo bottom panel
			this.gameBoard.updateScore();
			this.gameBoard.updateMoves();

			// Update card count
			this.gameBoard.uiDeck.bindUI();
		}

		/// <summary>
		/// Closes the current game as a quit. It stops the timer flags, drops any time bonus,
		/// clears the board, saves and sends ROUND_END with "quit". Clearing isFirstGame allows an
		/// interstitial on the next newGame.
		/// </summary>
		public void retire()
		{
            UnityEngine.Debug.Log("retire");

			this.isFirstGame = false;
            gameData.isPlaying = false;
			gameData.isGameActive = false;
			gameData.timeBonus = 0;

			// Clear the board
			clear ();
			gameBoard.bindUI (false);

			// just in case
			gameData.saveGame ();

			sendGameOverAnalytics ("quit");
		}

		/// <summary>
		/// Closes a Vegas game and pays coins on the gain over the starting score, then reports it
		/// as a quit. Coins are added even if the results panel is not shown.
		/// </summary>
		public void gameOverVegas(bool showGameOver = true)
		{
            UnityEngine.Debug.Log("gameOverVegas");

			this.isFirstGame = false;
            gameData.isPlaying = false;
			gameData.isGameActive = false;
			gameData.timeBonus = 0;

			// give points
			int coins = 0;
			int score = gameData.score - gameData.startScore;

			// coins = max(ceil((gain − vegasBase) / vegasDivide), 0) × vegasReward. Example: gain
			// 100, base 52, divide 10, reward 5 gives ceil(4.8) = 5, so 25 coins. A gain of 40
			// gives 0.
			coins = (int)Mathf.Max(Mathf.Ceil ((float)(score - CoinRewardsConfig.vegasBase )/ CoinRewardsConfig.vegasDivide), 0);
			coins = CoinRewardsConfig.vegasReward * coins;

			GameAnalytics.NewResourceEvent (GAResourceFlowType.Source, "coins", coins, "reward", gameData.gameType);

			UserState.coins += coins;
			AchievementManager.instance.coinsEarnt( coins );

			if(showGameOver)
			{
				// The panel gets the gain as points, no time bonus, the final score, the coins and
				// the starting score.
				gameBoard.showGameOver ( true, score, 0, gameData.score, coins, gameData.startScore );
			}

			GameData.instance.saveGame ();

			sendGameOverAnalytics ( "quit" );
		}

		private void sendGameOverAnalytics(string result = "quit")
		{
			Dictionary<string, object> eventParams = new Dictionary<string, object> ();

			// draw_id gets a "_Theme" suffix for theme challenges, and room_id follows the same
			// rule as in startGame.
			eventParams ["theme_id"] = ThemeLoader.instance.curTheme.index;
			eventParams ["draw_id"] = gameData.gameType;

			if (gameData.isThemeChallengeGame) 
			{
				eventParams ["draw_id"] = gameData.gameType + "_Theme";
			}

			if (GameData.instance.isThemeChallengeGame) 
			{
				ThemeData theme = ThemeLoader.instance.getThemes [GameData.instance.themeChallengeTheme];

				eventParams ["room_id"] = theme.name + "_" + GameData.instance.themeChallengeID;
			}
			else if( GameData.instance.isChallengeGame )
			{
				eventParams ["room_id"] = "daily_" + GameData.instance.dailyChallengeId;
			}
			else
			{
				eventParams ["room_id"] = ThemeLoader.instance.curTheme.name;
			}


			eventParams ["level_cd"] = UserState.boxesOpened;
			eventParams ["hc_bal"] = com.velvovik.solitaire.data.state.UserState.coins;
			eventParams ["round_id"] = UserState.gamesPlayed;
			eventParams ["result_type"] = result;

			eventParams["moves"] = gameData.moves;
			eventParams["score"] = gameData.score;
			eventParams["round_tm"] = (int)gameData.time;

			SolitaireClient.instance.analytics.TrackEvent ("ROUND_END", eventParams);

			// analytics
			Dictionary<string, object> fbParams = new Dictionary<string, object> ();
			fbParams ["round_id"] = UserState.gamesPlayed;
			fbParams ["type"] = this.gameData.currentGameType;
			fbParams ["result_type"] = result;
			fbParams ["deck"] = this.gameData.lastDeck;

			FB.LogAppEvent ("GameCompleted", null, fbParams);
		}

		/// <summary>
		/// Handles a win. It pays coins (and stars for challenges), sends analytics, updates
		/// achievements, stats and the leaderboard, starts a win animation, and schedules the
		/// results panel 8 seconds later.
		/// </summary>
		public void gameOver()
		{
            UnityEngine.Debug.Log("gameOver");

			this.isFirstGame = false;
            gameData.isPlaying = false;
			gameData.isGameActive = false;

			this.gameBoard.showAutoComplete (false);

			IDictionary<string, object> config = SolitaireClient.instance.config;

			int coins = 0;

			gameData.wonLastGame = true;

			// Give player coins based on game
			if (!this.gameData.isChallengeGame) 
			{
				// get wins for the day
				UserState.wonToday+=1;
				
				// Without a "coinRewards" entry in config, a regular win pays no coins.
				if (config.ContainsKey("coinRewards")) 
				{
					if( this.gameData.currentGameType == SCORING.STANDARD )
					{
						coins = CoinRewardsConfig.winReward;
						
						// Example: winReward 10, 3 bonus wins a day, multiplier 2. The first three
						// wins of the day pay 20 and the fourth pays 10. wonToday was already
						// raised for this win, so the first win counts as 1.
						int dailyRewardMax = CoinRewardsConfig.numDailyBonus;
						int dailyRewardMult = CoinRewardsConfig.dailyBonusMultiplier;
						
						// player has won less than X for the day, give X times coins
						if (UserState.wonToday <= dailyRewardMax) 
						{
							coins = coins * dailyRewardMult;
						}
					}
					else
					{
						// Non-standard regular wins use the Vegas formula on points, the score
						// before any time bonus, measured from startScore.
						int score = gameData.points - gameData.startScore;
						coins = (int)Mathf.Max(Mathf.Ceil ((float)(score - CoinRewardsConfig.vegasBase )/ CoinRewardsConfig.vegasDivide), 0);
						coins = CoinRewardsConfig.vegasReward * coins;
					}
				}
			} 
			// Challenge Games have bigger rewards
			else 
			{
				if( gameData.isThemeChallengeGame )
				{
					// Thresholds are checked from highest to lowest, and the first one met sets
					// the coins and stars. Example: levels 100/200/300 and a score of 250 give 2
					// stars and scoringCoins[1]. Below 100 there are 0 stars and 0 coins.
					int[] scoringLevels = DailyChallengeConfig.scoringLevels;
					int[] scoringCoins = DailyChallengeConfig.scoringCoins;

					IDictionary<string, object> theme = ThemeConfig.getTheme( gameData.themeChallengeTheme );
					// The per-theme record is changed in place, and the stored stars for a
					// challenge id only ever go up.
					IDictionary<string, object> data = ThemeChallenges.getChallengeData( Data.Opt<string>(theme, "name", null));
							
					if( gameData.score >= scoringLevels[2] )
					{
						coins = scoringCoins[2];
						gameData.starsGained = 3;

						// A better result replaces the stored best; an equal or worse one leaves
						// it.
						if(Data.Opt<int>(data, gameData.themeChallengeID.ToString(), 0) < 3)
						{
							data[gameData.themeChallengeID.ToString()] = 3;
						}
					}
					else if( gameData.score >= scoringLevels[1] )
					{
						coins = scoringCoins[1];
						gameData.starsGained = 2;

						if(Data.Opt<int>(data, gameData.themeChallengeID.ToString(), 0) < 2)
						{
							data[gameData.themeChallengeID.ToString()] = 2;
						}
							
					}

					else if( gameData.score >= scoringLevels[0] )
					{
						coins = scoringCoins[0];
						gameData.starsGained = 1;

						if(Data.Opt<int>(data, gameData.themeChallengeID.ToString(), 0) < 1)
						{
							data[gameData.themeChallengeID.ToString()] = 1;
						}
					}
					else
					{
						gameData.starsGained = 0;
					}
				}
				else
				{
					int[] scoringLevels = DailyChallengeConfig.scoringLevels;
					int[] scoringCoins = DailyChallengeConfig.scoringCoins;

					// Daily challenges pay coins on every win. Stars count only the rise over
					// today's best. starsGained stays -1 (no stars event) when today's best is
					// already 3.
					gameData.starsGained = -1;

					if( gameData.score >= scoringLevels[2] )
					{
						coins = scoringCoins[2];

						// Example: today's best is 1 and this score reaches 3. The player gets 2
						// stars and 2 trophies, and today's best becomes 3.
						if( DailyChallengeState.starsToday != 3 )
						{
							gameData.starsGained = 3;
						}

						if( DailyChallengeState.starsToday < 3 )
						{
							if( DailyChallengeState.starsToday < 3 )
							{
								// Only the difference over today's best is added, so replaying the
								// same challenge cannot collect the same stars twice.
								UserState.stars +=(3 - DailyChallengeState.starsToday);
								AchievementManager.instance.gainTrophy((3 - DailyChallengeState.starsToday));

								GameAnalytics.NewResourceEvent (GAResourceFlowType.Source, "stars", 3 - DailyChallengeState.starsToday, "bonus", "stars");
							}

							DailyChallengeState.starsToday = Mathf.Max(DailyChallengeState.starsToday, 3);
						}
					}
					else if( gameData.score >= scoringLevels[1] )
					{
						coins = scoringCoins[1];

						if( DailyChallengeState.starsToday != 3 )
						{
							gameData.starsGained = 2;
						}

						if( DailyChallengeState.starsToday < 2 )
						{
							if( DailyChallengeState.starsToday < 2 )
							{
								AchievementManager.instance.gainTrophy((2 - DailyChallengeState.starsToday));
								UserState.stars += (2 - DailyChallengeState.starsToday);

								GameAnalytics.NewResourceEvent (GAResourceFlowType.Source, "stars", 2 - DailyChallengeState.starsToday, "bonus", "stars");
							}

							DailyChallengeState.starsToday = Mathf.Max(DailyChallengeState.starsToday, 2);
						}

					}
					else if( gameData.score >= scoringLevels[0] )
					{
						coins = scoringCoins[0];

						if( DailyChallengeState.starsToday != 3 )
						{
							gameData.starsGained = 1;
						}

						if( DailyChallengeState.starsToday < 1 )
						{
							if( DailyChallengeState.starsToday < 1 )
							{
								AchievementManager.instance.gainTrophy(1);
								UserState.stars += 1;

								GameAnalytics.NewResourceEvent (GAResourceFlowType.Source, "stars", 1, "bonus", "stars");
							}

							DailyChallengeState.starsToday = Mathf.Max(DailyChallengeState.starsToday, 1);
						}
					}
				}
			}

			// Kept for showGameOver, which displays it after the win animation.
			this.coinsGained = coins;
			UserState.coins += this.coinsGained;
			AchievementManager.instance.coinsEarnt ( this.coinsGained );

			GameAnalytics.NewResourceEvent (GAResourceFlowType.Source, "coins", coins, "reward", gameData.gameType);

			// The win ROUND_END goes out before the coin and star bonus events.
			sendGameOverAnalytics ( "win" );

			if (coinsGained > 0) 
			{
				Dictionary<string, object> eventParams = new Dictionary<string, object> ();
				eventParams ["item_id"] = "coins";
				eventParams ["item_qty"] = coinsGained;
				eventParams ["item_bal"] = com.velvovik.solitaire.data.state.UserState.coins;
				eventParams ["round_id"] = UserState.gamesPlayed;
				
				SolitaireClient.instance.TrackEvent ("GAME_BONUS", eventParams);		
			}

			// Challenges that earn no new stars leave starsGained at 0 or -1, so no stars event is
			// sent.
			if (gameData.starsGained > 0) 
			{
				Dictionary<string, object> eventParams = new Dictionary<string, object> ();
				eventParams ["item_id"] = "stars";
				eventParams ["item_qty"] = gameData.starsGained;
				eventParams ["item_bal"] = com.velvovik.solitaire.data.state.UserState.stars;
				eventParams ["round_id"] = UserState.gamesPlayed;
				
				SolitaireClient.instance.TrackEvent ("GAME_BONUS", eventParams);		
			}

			// Only 1 deck... assume played all the way through for scoring
			if (gameData.curDecksTurned == 0 || AchievementState.getPlayed (gameData.gameType) == 0) 
			{
				AchievementManager.instance.playGame (gameData.gameType);
			}

			// Update achievements on row, score and moves
			AchievementManager.instance.winGame( this.gameData.gameType, (int)gameData.time, this.gameData.moves );

			SolitaireStats.updateWon( gameData.score, gameData.moves, gameData.time );

			// Play the win animation if we have one
			isPlayingDefaultWinAnim = false;
			// playWinAnimation may pick the default animation, which sets isPlayingDefaultWinAnim;
			// the lines below read that flag.
			this.playWinAnimation ();

			// Start timer for games over 
			endTimer = new System.Timers.Timer(8000);
			// System.Timers.Timer raises Elapsed on a thread-pool thread, which is why
			// showGameOver moves its work onto the main thread. The timer repeats every 8 seconds
			// until showGameOver stops it.
			endTimer.Elapsed += showGameOver;
			endTimer.Start();

			// Show the skip animation button
			this.gameBoard.bottomPanel.showSkipAnim (true, !isPlayingDefaultWinAnim);

			// Start the sound
			if ( !isPlayingDefaultWinAnim )
			{
				// The default animation plays its own spread sound, so the pre-win sound plays
				// only for the other animations.
				gameData.playPreWin();
			}

			//Save it
			GameData.instance.saveGame ();

			// Only standard scoring reports to the leaderboard of the game's own 1-card or 3-card
			// draw.
			if (gameData.currentGameType == SCORING.STANDARD) 
			{
				// Only standard scoring reports; updateLeaderBoard picks the 1-card or 3-card
				// board from the game's draw count.
				this.updateLeaderBoard (gameData.score);
			}
		}

		/// <summary>
		/// Does nothing when the player is not signed in, and ignores the report result.
		/// </summary>
		private void updateLeaderBoard(int score)
		{
			if (Social.localUser.authenticated) 
			{
				if (gameData.currentCardTurn == 1) 
				{
					Social.ReportScore (score, AchievementManager.GPS_LEADERBOARD_1CARD, (bool success) => 
					{
					});
				} 
				else 
				{
					Social.ReportScore (score, AchievementManager.GPS_LEADERBOARD_3CARD, (bool success) => 
					{
					});
				}
			} 
		}

		/// <summary>
		/// Shows the game over screen. Can be early if the skip button is pressed
		/// </summary>
		/// <param name="source">Source.</param>
		/// <param name="e">E.</param>
		public void showGameOver(object source, ElapsedEventArgs e)
		{
			// Both the 8-second timer and skipWinAnim come here. The work runs on the main thread,
			// where Unity objects may be touched.
			MainThreadManager.Run (delegate {
				// A second run queued before the first cleared endTimer (a repeat of the timer, or
				// skip as it fired) finds the results already shown.
				if (endTimer == null)
					return;
				// Vegas results show the starting score, and standard results show the time bonus
				// in its place.
				if (gameData.currentGameType == SCORING.VEGAS) 
				{
					gameBoard.showGameOver (true, gameData.points, 0, gameData.score, this.coinsGained, gameData.startScore);
				} 
				else 
				{
					gameBoard.showGameOver (true, gameData.points, gameData.timeBonus, gameData.score, this.coinsGained, 0);
				}
				
				// Setting endTimer to null marks the results as shown, for the check above and for
				// skipWinAnim.
				endTimer.Stop ();
				endTimer.Dispose ();
				endTimer = null;
			});
		}

		/// <summary>
		/// True only while playing with an empty deck and exactly 13 cards on each of the four
		/// foundations.
		/// </summary>
		public bool isCompleted()
		{
			if (gameData.isPlaying && gameData.deck.getSize () == 0 && instance.gameBoard.foundationCards [0].uiCards.Count == 13 && instance.gameBoard.foundationCards [1].uiCards.Count == 13 && instance.gameBoard.foundationCards [2].uiCards.Count == 13 && instance.gameBoard.foundationCards [3].uiCards.Count == 13) 
			{
				return true;
			}
			return false;		
		}

		/// <summary>
		/// Moves every tableau card onto the foundations rank by rank, from value 0 to 12. By the
		/// time a rank is handled, each foundation already holds the one below it. Update offers
		/// this only with the deck and waste empty and no tableau card face down.
		/// </summary>
		public void doAutoComplete()
		{			
			int i = 0;

			UICard uiCard;
			List<UICard> cardSet = new List<UICard>();
			UICardCollection uiCardCollection;


			// i is the rank being moved: value 0 is the ace, which needs an empty foundation, and
			// 12 the king.
			for (i = 0; i < 13; i++) 
			{
				for (int j = 0; j < 7; j++) 
				{
					for (int k = gameBoard.tableauCards[j].uiCards.Count - 1; k >= 0; k--) 
					{
						uiCard = gameBoard.tableauCards[ j ].uiCards [k];

						if (uiCard.card.value == i) 
						{	
							uiCard.data.parent = uiCard.transform.parent;
							uiCard.data.startPosition = uiCard.transform.position;

							// add to deck
							if (i == 0) 
							{
								// An ace takes the first empty foundation.
								for (int l = 0; l < 4; l++) 
								{
									uiCardCollection = gameBoard.foundationCards [l];

									if (uiCardCollection.uiCards.Count == 0) 
									{
										uiCardCollection.addCard (uiCard, false);
										break;
									}
								}
							} 
							else 
							{
								// find proper collection
								for (int l = 0; l < 4; l++) 
								{
									uiCardCollection = gameBoard.foundationCards [l];

									// Any other card goes on the foundation whose bottom card
									// shares its suit, which is that suit's ace.
									if (uiCardCollection.uiCards [0].card.suit == uiCard.card.suit) 
									{
										uiCardCollection.addCard (uiCard, false);
										break;
									}
								}
							}

							// reparent for animation
							uiCard.data.parent = uiCard.transform.parent;
							uiCard.gameObject.SetActive (true);
							// The end position is read after addCard has placed the card on its
							// foundation.
							uiCard.data.endPosition = uiCard.transform.position;

							cardSet.Add (uiCard);
						}
					}
				}
			}

			// cardSet is in rank order and card i waits i × 75 ms, so the aces fly first. Example:
			// 20 cards put the last one, flagged isLast, at 1425 ms. isAutoComplete is set once
			// all tweens are scheduled.
			for (i = cardSet.Count - 1; i >= 0; i--) 
			{
				uiCard = cardSet [i];
				
				uiCard.transform.SetParent (instance.gameBoard.cardLayer.transform);
				// The card goes onto cardLayer so it draws above the board during the flight; its
				// tween puts it back under its foundation.
				autoCompleteTween (uiCard.data, i * 75,  i == cardSet.Count - 1);
			}

			// done
			gameData.isAutoComplete = true;
		}

		/// <summary>
		/// Each landing puts the card under its foundation, counts a move, plays the flip sound and
		/// scores ace or foundation points without the score animation. The last landing clears
		/// isAutoComplete so Update can detect the win.
		/// </summary>
		private void autoCompleteTween(TweenData tweenData, float delay, bool isLast)
		{
			tweenData.uiCard.gameObject.transform.position = tweenData.startPosition;
			tweenData.last = isLast;

			// A quick 0.15-second ease-in flight, delayed by the stagger computed in
			// doAutoComplete.
			LeanTween.move( tweenData.uiCard.gameObject, tweenData.endPosition, 0.15f )
				.setDelay(delay/1000f)
				.setEase( LeanTweenType.easeInQuad )
				.setOnCompleteParam( tweenData )
				.setOnComplete((object p) => { TweenData data = (TweenData)p; data.uiCard.transform.SetParent(data.parent); instance.incMoves(); instance.gameData.playFlipSound(); if(data.uiCard.card.value == 0) { instance.addScore(instance.gameData.foundationAcePoints, false); } else { instance.addScore(instance.gameData.foundationPoints, false); } if(data.last) {instance.gameData.isAutoComplete=false; } ; }, tweenData );
		}
		#region Hints
		/// <summary>
		/// Rebuilds the hint list from scratch: the top waste card first, then every tableau
		/// column. curHint is reset to -1 until showHint starts from 0.
		/// </summary>
		public void getHints()
		{
			gameData.curHint = -1;
			gameData.hintMoves.Clear ();

			// Waste hints come first, so showNextHint plays them before any tableau hint.
			List<HintMove> hintMoves = checkCollectionHints (gameBoard.wasteCards);
			foreach (HintMove hintMove in hintMoves) 
			{
				gameData.hintMoves.Add(hintMove);
			}

			// Foundations are not scanned here, so no hint moves a card off a foundation.
			for (int i = 0; i < gameBoard.tableauCards.Length; i++) 
			{
				UICardCollection uiCollection = gameBoard.tableauCards [i];

				hintMoves = checkCollectionHints (uiCollection);
				foreach (HintMove hintMove in hintMoves) 
				{
					gameData.hintMoves.Add (hintMove);
				}
			}
		}

		/// <summary>
		/// A waste gives hints only for its top card. Other collections check every card from the
		/// top down, and checkCardHints skips the face-down ones.
		/// </summary>
		public List<HintMove> checkCollectionHints(UICardCollection collection)
		{
			List<HintMove> hintMoves = new List<HintMove> ();
			List<HintMove> cardHints;

			// See if the top card in the waste can going anywhere
			if (collection.isWaste) 
			{
				// An empty waste adds no hints.
				if (collection.uiCards.Count > 0) 
				{
					UICard uiCard = collection.uiCards [collection.uiCards.Count - 1];

					cardHints = checkCardHints (uiCard);
					foreach (HintMove hintMove in cardHints) 
					{
						hintMoves.Add (hintMove);
					}
				}
			} 
			// For foudations and now the current tableau (must grab from the top)
			else 
			{
				// start from the top the facing cards are on the bottom
				for (int i = collection.uiCards.Count - 1; i >= 0; i--) 
				{
					// Cards are checked from the top of the column downward.
					UICard uiCard = collection.uiCards [i];

					cardHints = checkCardHints (uiCard);
					foreach (HintMove hintMove in cardHints) 
					{
						hintMoves.Add (hintMove);
					}
				}
			}
			return hintMoves;
		}

		/// <summary>
		/// Lists moves for one face-up card: to a foundation when nothing sits on it, and to
		/// another tableau column when it is the lowest face-up card of its column or comes from
		/// the waste.
		/// </summary>
		public List<HintMove> checkCardHints(UICard uiCard)
		{
			List<HintMove> hintMoves = new List<HintMove> ();

			if (uiCard.card.visible) 
			{
				bool canAnyFoundation = false;

				// Only a card with nothing on top can go to a foundation.
				if( !uiCard.hasChildren() )
				{
					// check foundation... in order of typical priorities (clubs lower than hearts for alternating colors)
					for (int i = 0; i < gameBoard.foundationCards.Length && !canAnyFoundation; i++) 
					{
						// Once an ace finds a foundation the loop stops, so an ace gets one
						// foundation hint instead of one per empty foundation.
						UICardCollection uiCollection = gameBoard.foundationCards [i]; // could be an issue as we remove cards!!! NEVER delete from this list

						if (uiCollection.canAdd (uiCard.card)) 
						{
							HintMove hintMove = new HintMove ();
							hintMove.uiCard = uiCard;
							hintMove.fromCollection = uiCard.owner;
							hintMove.toCollection = uiCollection;

							hintMoves.Add (hintMove);

							if (uiCard.card.value == 0) 
							{
								canAnyFoundation = true;
							}
						}
					}
				}

					// check other tableau cards
					for (int i = 0; i < gameBoard.tableauCards.Length; i++) 
					{
						UICardCollection uiCollection = gameBoard.tableauCards [i];
						// A tableau card qualifies only if its parent transform is a face-down
						// card. A face-up card sitting directly on the column base has no card
						// parent and gets no tableau hint.
						bool isTopVisibleCard = false;

						// Check to see if the parent is visible... if so is at the base or we already done this.
						if ( uiCard.owner.isTableau ) 
						{
							// GetComp is costly... could rework later..
							UICard parent = uiCard.transform.parent.gameObject.GetComponent<UICard>();

							// GetComponent returns null when the parent is the column itself
							// rather than another card.
							if (parent != null && !parent.card.visible)
							{
								isTopVisibleCard = true;
							}
						}
						else
						{
							isTopVisibleCard = true;
						}

						// A card is never hinted onto the column it already belongs to.
						if (isTopVisibleCard && uiCard.owner != uiCollection) 
						{
								// Only can add a king on the bottom
								if (uiCard.card.value != 12 || (uiCard.card.value == 12 && uiCard.owner.uiCards [0] != uiCard) ) 
								{
									// Kings (value 12) that are already first in their own
									// collection are skipped; moving them to an empty column would
									// change nothing.
									if (uiCollection.canAdd (uiCard.card)) 
									{
										HintMove hintMove = new HintMove ();
										hintMove.uiCard = uiCard;
										hintMove.fromCollection = uiCard.owner;
										hintMove.toCollection = uiCollection;
										
										hintMoves.Add (hintMove);
									}
								}
						}
					}
			} 
			return hintMoves;
		}

		/// <summary>
		/// Ignored while a hint sequence is playing. With hints, the shield blocks the card layer
		/// while the hints play one after another. With none, the bottom panel shows the hint text
		/// for 2 seconds in place of score, time and moves.
		/// </summary>
		public void showHint()
		{
			// cards are actually showing so just let those go
			if (gameData.showHints) 
			{
				return;
			}

			// Normal hints
			if (gameData.hintMoves.Count > 0) 
			{
				// The sequence starts at the first hint and shows every entry in turn.
				gameData.curHint = 0;
				gameData.showHints = true;
				gameBoard.cardLayerShield.gameObject.SetActive (true);
				showNextHint ();
			} 
			// No hints
			else 
			{
				// The no-hint text temporarily replaces the score, time and moves labels.
				gameBoard.bottomPanel.hintText.color = Color.white;
				gameBoard.bottomPanel.hintText.gameObject.SetActive (true);
				gameBoard.bottomPanel.score.gameObject.SetActive (false);
				gameBoard.bottomPanel.time.gameObject.SetActive (false);
				gameBoard.bottomPanel.moves.gameObject.SetActive (false);

				// The delayed call is tied to the bottom panel's object and puts the labels back
				// after 2 seconds.
				LeanTween.delayedCall (gameBoard.bottomPanel.gameObject, 2f, delegate {
					gameBoard.bottomPanel.hintText.gameObject.SetActive (false);
					gameBoard.bottomPanel.score.gameObject.SetActive (true);
					gameBoard.bottomPanel.time.gameObject.SetActive (true);
					gameBoard.bottomPanel.moves.gameObject.SetActive (true);
				}
				);
			}
		}

		/// <summary>
		/// Stops a hint sequence: the flag, the ghost cards and the input shield are all cleared.
		/// </summary>
		public void cancelHints()
		{
			gameData.showHints = false;
			clearHintCards ();
			gameBoard.cardLayerShield.gameObject.SetActive (false);
		}

		/// <summary>
		/// Ghost cards get full alpha back and drop their card data before returning to the pool,
		/// so a reused card starts clean.
		/// </summary>
		public void clearHintCards()
		{
			while (gameData.hintCards.Count > 0) 
			{
				UICard hintCard = gameData.hintCards [0];
				hintCard.group.alpha = 1f;
				gameData.hintCards.RemoveAt (0);
				hintCard.gameObject.SetActive (false);

				// Each ghost's Card was created just for the hint, so it is dropped rather than
				// kept.
				hintCard.card = null;
				UICardManager.instance.addCard (hintCard);
			}
		}

		/// <summary>
		/// Each call shows one hint and chains to the next through tween callbacks, until the list
		/// runs out or cancelHints clears showHints.
		/// </summary>
		public void showNextHint()
		{
			if (!gameData.showHints) 
			{
				return;
			}

			clearHintCards ();

			// curHint goes up right after the flight is scheduled, so the chained call shows the
			// next entry. Past the end, the sequence closes.
			if (gameData.curHint < gameData.hintMoves.Count) 
			{
				HintMove hintMove = gameData.hintMoves [gameData.curHint];

				UICard rootCard = hintMove.uiCard;
				UICard firstUI = null;
				UICard parentUI = null;

				// A ghost copy is made of the hinted card and of each card stacked on it,
				// following getChild. Each ghost is nested under the previous one, so moving the
				// first ghost carries the whole stack.
				while (rootCard != null) 
				{
					// Ghosts are pooled cards given a new Card with the same base value, face up.
					UICard uiCard = UICardManager.instance.getCard ();
					uiCard.group.alpha = 1f;
					uiCard.card = new Card ();
					uiCard.card.baseValue = rootCard.card.baseValue;
					uiCard.card.visible = true;
					uiCard.gameObject.SetActive (true);
					uiCard.bindUI (false);

					// The first ghost sits on cardLayer at the real card's world position. Later
					// ones take the real card's local offset inside their parent ghost.
					if (firstUI == null) 
					{
						uiCard.transform.SetParent (gameBoard.cardLayer.transform);
						uiCard.transform.position = rootCard.transform.position;
						firstUI = uiCard;
					} 
					else 
					{
						uiCard.transform.SetParent (parentUI.transform);
						uiCard.transform.localPosition = rootCard.transform.localPosition;
					}


					// Set scale if small
					if (!Utils.isPhone) 
					{
						// Tablets draw ghosts at 80% scale; phones use full size.
						uiCard.transform.localScale = new Vector3 (0.8f, 0.8f, 1f);
					}
					else
					{
						uiCard.transform.localScale = Vector3.one;
					}
					parentUI = uiCard;

					gameData.hintCards.Add (uiCard);

					// Stops when the card has no child, the top of the stack.
					rootCard = rootCard.getChild ();
				}

				// The destination comes from the target collection's own hint position.
				Vector3 endPosition = hintMove.toCollection.getHintPosition ();


				Vector3 distance = endPosition - firstUI.transform.position;
				// Flight time = 3 × distance / screen width, capped at 0.5 s. Example on a
				// 1080-wide screen: 90 units takes 0.25 s, and 360 units would take 1 s but is
				// capped at 0.5.
				float flightTime = 3f * (distance.magnitude / Screen.width);

				// On arrival the lead ghost fades out over 0.3 s. Its stacked children are under
				// it in the hierarchy, and a 0.35-second value tween then starts the next hint.
				LeanTween.move (firstUI.gameObject, endPosition, Mathf.Min (flightTime, 0.5f))
					.setOnStart (delegate {
					}
				).setOnComplete (delegate {
						if (gameData.hintCards.Count > 0) 
						{
							UICard firstCard = gameData.hintCards [0];

							firstCard.group.alpha = 1f;
							LeanTween.alphaCanvas (firstCard.group, 0f, 0.3f);
						}

						// The value tween only serves as a timer before the next hint.
						LeanTween.value (0f, 1f, 0.35f)
						.setOnComplete (delegate {
							showNextHint ();
						}
					);
					}
				);

				// Incremented before the callbacks fire, so the chained call reads the next entry.
				gameData.curHint ++;
			} 
			else 
			{
				// After the last hint the shield lifts and showHint may run again.
				gameData.showHints = false;
				gameBoard.cardLayerShield.gameObject.SetActive (false);
			}
		}
		#endregion

		#region Win Animations

		/// <summary>
		/// Skips the win animation.
		/// </summary>
		public void skipWinAnim()
		{
			// Jumps to the results only while they are pending; after showGameOver has run,
			// endTimer is null and nothing happens.
			if (endTimer != null) 
			{
				this.showGameOver (null, null);
			}
		}

		/// <summary>
		/// Plays the win animation.
		/// </summary>
		public void playWinAnimation()
		{
			// Builds a pool of candidate animations: one entry per theme with unlocked win
			// animations, plus sticker entries when the current theme's stickers are unlocked. A
			// random entry is played. An empty pool falls back to the main theme's configured
			// animation or the default spread.
			List<string> themes = new List<string>();

	
			// Find themes that have win anims
			for (int i = 0; i < ThemeLoader.instance.getThemes.Count; i++) 
			{
				// The candidate is the theme's name, which doWinAnimation looks up again.
				ThemeData theme = ThemeLoader.instance.getThemes [i];

				if (theme.winAnimsUnlocked () != null) 
				{
					themes.Add (ThemeLoader.instance.getThemes [i].name);
				}
			}

			if (ThemeLoader.instance.curTheme.stickersUnlocked () != null) 
			{
				// Stickers get max(1, themes / 3) entries. Example: 7 themes give 2 sticker
				// entries, so stickers come up with a 2 out of 9 chance.
				int stickerCount = Mathf.Max(1, themes.Count / 3);
				for (int i = 0; i < stickerCount; i++) 
				{
					themes.Add ("stickers");
				}
			}

			// reset spiral layer
			instance.gameBoard.winAnimationLayer.transform.localPosition = Vector3.zero;

			// default is to do the default win anim
			if (themes.Count == 0) 
			{
				// The main theme's config supplies the fallback animation settings.
				IDictionary<string, object> theme = ThemeConfig.getTheme ("main");

				IDictionary<string, object> data = null;

				if (UnityEngine.Random.Range (0, 100) < 100) 
				{
					data = Data.Opt<IDictionary<string, object>> (theme, "anim1", null);
				} 
				else 
				{
					data = Data.Opt<IDictionary<string, object>> (theme, "anim2", null);
				}

				if (data != null) 
				{
					string type = Data.Opt<string> (data, "type", null);

					switch (type) 
					{
					case "spiro":
						doSpiralAnimation (Data.Opt<float> (data, "outer", 0f), 
							Data.Opt<float> (data, "inner", 0f), 
							Data.Opt<float> (data, "offset", 0f), 
							Data.Opt<float> (data, "timeOffset", 0f),
							Data.Opt<float> (data, "scale", 1f)
						);
						break;
					}
				} 
				else 
				{
					this.doDefaultAnim ();
				}
			} 
			else 
			{
				// Each pool entry is equally likely; repeated "stickers" entries raise the chance
				// of a sticker.
				int index = UnityEngine.Random.Range (0, themes.Count);

				switch (themes[index]) 
				{
				// "base" in the pool means the default spread animation.
				case "base":
					this.doDefaultAnim ();
					break;

				case "stickers":
					this.doStickerAnim ();
					break;

				default:
					this.doWinAnimation (themes[index]);
					break;
				}
			}
		}

		/// <summary>
		/// Does a specific winnimation for a theme.
		/// </summary>
		public void doWinAnimation(string name)
		{
			// Plays the named theme's unlocked win animation. A missing unlock, missing data or a
			// type other than "spiro" falls back to the default spread.
			ThemeData theme = ThemeLoader.instance.getTheme (name);

			IDictionary<string, object> winData = theme.winAnimsUnlocked();
			if (winData == null) 
			{
				this.doDefaultAnim ();
				return;
			}

			// The animation settings sit in the unlock's "data" table.
			IDictionary<string, object> data = Data.Opt<IDictionary<string, object>> (winData, "data", null);
			if (data != null) 
			{
				string type = Data.Opt<string> (data, "type", null);

				switch (type) 
				{
				// The spiro settings default to 0 for the radii and offsets and 1 for the time
				// scale.
				case "spiro":
					doSpiralAnimation (Data.Opt<float> (data, "outer", 0f), 
						Data.Opt<float> (data, "inner", 0f), 
						Data.Opt<float> (data, "offset", 0f), 
						Data.Opt<float> (data, "timeOffset", 0f),
						Data.Opt<float> (data, "scale", 1f)
					);
					break;

				default:
					this.doDefaultAnim ();
					break;
				}
			} 
			else 
			{
				this.doDefaultAnim ();
			}
		}

		/// <summary>
		/// Does the the Spiro animation.
		/// </summary>
		public void doSpiralAnimation(float outer=240f, float inner=40f, float offset=100f, float timeOffset = 0.46f, float timeScale = 1f)
		{
			// Stores the curve settings that updateSpiroAnim will keep using, then flies each
			// foundation card to its spot on the curve.
			this.spiroInnerRadius = inner;
			this.spiroOuterRadios = outer;
			this.spiroOffset = offset;
			this.spiroTimeOffset = timeOffset;
			this.spiroTime = 0f;
			this.spiroScale = timeScale;

			// cards is refilled in flight order, so card i's curve offset here matches
			// updateSpiroAnim's.
			cards.Clear();
			UICard card;
			int count = 0;
			float delay = 0f;

			// The Foud animation
			for (int j = 0; j < gameBoard.foundationCards.Length; j++) 
			{
				// Each foundation is walked from the top card down, one foundation after another.
				for (int i = 12; i >= 0; i--) 
				{
					if(this.gameBoard.foundationCards[j].uiCards.Count > i)
					{
						card = this.gameBoard.foundationCards[j].uiCards[i];

						card.transform.SetParent(instance.gameBoard.winAnimationLayer.transform);

						// Card number count sits spiroTimeOffset further along the curve than the
						// card before it.
						float t = spiroTime + spiroTimeOffset * count;

						// The curve gives a local position on the animation layer. The card is
						// placed there for a moment to read the world position, then restored so
						// the tween starts from where it was.
						Vector3 savePos = card.transform.localPosition;
						float x = this.spiroX(t, this.spiroOuterRadios, this.spiroInnerRadius, this.spiroOffset) * spiroScale;
						float y = this.spiroY(t, this.spiroOuterRadios, this.spiroInnerRadius, this.spiroOffset) * spiroScale;
						card.transform.localPosition = new Vector3(x,y,0);
						
						
						// z is flattened to 0 so all cards fly in one plane.
						Vector3 finalPosition = new Vector3(card.transform.position.x, card.transform.position.y, 0);

						// The card goes back to its original spot; only the computed finalPosition
						// is kept.
						card.transform.localPosition = savePos;

						// A 0.5-second flight plus two quarter turns to 360 degrees, with each
						// card starting 0.05 s after the one before.
						LeanTween.move(card.gameObject, finalPosition, 0.5f).setDelay(delay).setEase (LeanTweenType.easeInQuad);
						LeanTween.rotateZ(card.gameObject, 180, 0.25f).setDelay(delay);
						LeanTween.rotateZ(card.gameObject, 360, 0.25f).setDelay(delay+0.25f);
						// Example: 52 cards put the last start at 2.55 s.
						delay += 0.05f;
						
						cards.Add(card);
						count++;
					}
				}
			}

			// Per-frame movement along the curve starts only once the last card has landed, at its
			// delay plus 0.5 s.
			LeanTween.delayedCall (delay + 0.5f, delegate {
				doSpiroAnim = true;
				}
			);
		}

		/// <summary>
		/// x of a hypotrochoid: (A−B)cos t + C cos(((A−B)/B) t). With the defaults A 240, B 40 and
		/// C 100, t = 0 gives x = 200 + 100 = 300 and y = 0, and the inner term turns 5 times as
		/// fast as t.
		/// </summary>
		private float spiroX(float t, float A, float B, float C)
		{
			return (A - B)*Mathf.Cos (t) + C*Mathf.Cos ((A - B) / B * t);
		}
		
		private float spiroY(float t, float A, float B, float C)
		{
			return (A - B)*Mathf.Sin (t) - C*Mathf.Sin ((A - B) / B * t);
		}

		public void updateSpiroAnim()
		{
			// Advances the curve by frame time, scaled by nothing else. Card i keeps its fixed
			// offset of spiroTimeOffset × i, so the cards move as a chain along the curve.
			spiroTime += Time.deltaTime;

			for (int i = 0; i < cards.Count; i++) 
			{
				UICard card = cards[i];
				
				
				// spiroScale multiplies the position below, not the time.
				float t = spiroTime + spiroTimeOffset * i;
				float x = this.spiroX(t, this.spiroOuterRadios, this.spiroInnerRadius, this.spiroOffset) * spiroScale;
				float y = this.spiroY(t, this.spiroOuterRadios, this.spiroInnerRadius, this.spiroOffset)* spiroScale;
				card.transform.localPosition = new Vector3(x,y,0);
			}
		}

		/// <summary>
		/// Kills the win animations.
		/// </summary>
		public void killWinAnimations()
		{
			// Update current win anims
			if (gifSprites != null) 
			{
				// Destroys every sprite made from the GIF frames and hides the sticker.
				while (gifSprites.Count > 0) 
				{
					Sprite sprite = gifSprites [0];
					gifSprites.RemoveAt (0);

					Destroy (sprite);
					sprite = null;
				}
				gameBoard.sticker.gameObject.SetActive (false);
			}

			// Also destroys the decoded frame textures. The spiro motion stops below, while
			// returning cards is left to newGame.
			if (gifTexList != null) 
			{
				while (gifTexList.Count > 0) 
				{
					UniGif.GifTexture tex = gifTexList [0];
					gifTexList.RemoveAt (0);

					Destroy (tex.m_texture2d);
					tex.m_texture2d = null;
				}
			}

			// Stops updateWinAnims from moving the spiral cards.
			doSpiroAnim = false;
		}

		/// <summary>
		/// Updates the win animations.
		/// </summary>
		public void updateWinAnims()
		{
			// Called every frame from Update. It moves the spiral cards and steps the sticker GIF
			// using each frame's own delay.
			if (doSpiroAnim) 
			{
				this.updateSpiroAnim ();
			}

			if (gifTexList != null && gifTexList.Count > 0) 
			{
				// gifDelay counts down the current frame. A slow frame can advance several GIF
				// frames in one call.
				gifDelay -= Time.deltaTime;

				// Example: frames of 0.1 s and a 0.25-second frame take gifDelay from 0.1 to
				// -0.15. It moves to frame 1 (-0.05), then frame 2 (0.05), and stops.
				while(gifDelay < 0f)
				{
					curFrame ++;

					if(curFrame >= gifTexList.Count)
					{
						curFrame = 0;
					}
					// Frames are visited in order from 0, so an index past the sprite list means
					// this frame has no sprite yet. It is created once and reused on later loops.
					if( curFrame > (gifSprites.Count - 1) )
					{
						gifSprites.Add ( Sprite.Create (gifTexList [curFrame].m_texture2d, new Rect (
							0, 0,
							gifTexList [curFrame].m_texture2d.width,
							gifTexList [curFrame].m_texture2d.height
						), new Vector2 (0, 0)) );
					}

					gameBoard.sticker.sprite = gifSprites[curFrame];
					// The wait for the next step is the delay of the frame just shown.
					gifDelay += gifTexList[curFrame].m_delaySec;
				}
			}
		}

		/// <summary>
		/// Shows a random sticker GIF from the current theme and sends the foundation cards to the
		/// deck. The wait before each card's flight shrinks by 0.01 s per card.
		/// </summary>
		public void doStickerAnim()
		{
			cards.Clear();

			// clear the gifs
			if (gifTexList != null) 
			{
				gifTexList.Clear ();
			}

			// Get a sticker background
			if (ThemeLoader.instance.curTheme.stickerData.Length > 0) 
			{
				// Only a theme with sticker data shows a GIF; the cards still fly either way.
				int index = UnityEngine.Random.Range (0, ThemeLoader.instance.curTheme.stickerData.Length);

				gameBoard.sticker.gameObject.SetActive (true);

				gameBoard.sticker.gameObject.transform.localPosition = Vector3.zero;

				curFrame = 0;
				int gifWidth;
				int gifHeight;
				int gifLoopCount;

				// Decodes every frame of the chosen GIF up front; only frame 0 gets a sprite now.
				gifTexList = UniGif.GetTextureList (ThemeLoader.instance.curTheme.stickerData[index].bytes, out gifWidth, out gifHeight, out gifLoopCount);
				
				// Frame 0's sprite is added here, and later frames get theirs in updateWinAnims.
				gifSprites.Add (Sprite.Create (gifTexList [curFrame].m_texture2d, new Rect (
					0, 0,
					gifTexList [curFrame].m_texture2d.width,
					gifTexList [curFrame].m_texture2d.height
				), new Vector2 (0, 0)));

				gameBoard.sticker.sprite = gifSprites[curFrame];
				// The first step waits for frame 0's own delay.
				gifDelay = gifTexList [curFrame].m_delaySec;
			}

			UICard card;
			// The wait starts at 0.52 s (52 × 0.01) and drops by 0.01 per card. With 52 cards, the
			// last card handled, an ace, leaves after 0.01 s and the first, a king, after 0.52 s.
			int delay = 52;

			// The Foud animation
			for (int i = 12; i >= 0 ; i--) 
			{
				// Ranks are walked from the top (index 12) down across the four foundations, so
				// the aces get the shortest waits.
				for (int j = 0; j < gameBoard.foundationCards.Length; j++) 
				{
					if(this.gameBoard.foundationCards[j].uiCards.Count > i)
					{
						card = this.gameBoard.foundationCards[j].uiCards[i];

						Vector3 startPosition = card.transform.position;
						Vector3 endPosition = instance.gameBoard.uiDeck.transform.position; 

						card.transform.SetParent(instance.gameBoard.winAnimationLayer.transform);

						card.data.startPosition = startPosition;
						card.data.midPosition = new Vector3(0, 0, 0);
						card.data.endPosition = endPosition;
						card.data.parent = instance.gameBoard.uiDeck.transform;

						// tweenEndSpread moves each card beside the deck, then onto it, then
						// returns it to the pool.
						this.tweenEndSpread(card.data, (delay * 0.01f) );
						
						cards.Add(card);

						// Each later card waits 0.01 s less.
						delay-=1;
					}
				}
			}
		}

		/// <summary>
		/// Does a tweaked default version of the old cubes and fly away win animation.
		/// </summary>
		public void doDefaultAnim()
		{
			// Scatters all 52 cards around the screen, gathers them in the center after 3 seconds,
			// then sends them past the deck and back into the pool.
			isPlayingDefaultWinAnim = true;
			isGameOverAnim = true;

			cards.Clear();

			int i;
			UICard card;
			for (i = 0; i < 13; i++) 
			{
				for (int j = 0; j < 4; j++) 
				{
					// Takes the top card of each foundation in turn, 13 rounds of 4, so the cards
					// leave in descending rank, suit by suit.
					card = this.gameBoard.foundationCards[j].uiCards[ this.gameBoard.foundationCards[j].uiCards.Count - 1 ];   // Grab the top card
					
					this.gameBoard.foundationCards[j].removeCards( card );
					this.tweenFinalCardSpread(j, card);
					cards.Add(card);
				}
			}

			// The spread sound plays here, and gameOver skips the pre-win sound because
			// isPlayingDefaultWinAnim is set.
			instance.gameData.playSpread ();

			// Start a timer
			StartCoroutine( playSpread2(3f) );
		}

		/// <summary>
		/// After the scatter, every card in cards heads to the center; isGameOverAnim is cleared
		/// 0.7 s later.
		/// </summary>
		private IEnumerator playSpread2 (float delay)
		{
			yield return new WaitForSeconds (delay);

			// Uses the cards list filled by doDefaultAnim, in the same order.
			for (int i = 0; i < instance.cards.Count; i++) 
			{
				UICard card = instance.cards[i];
				instance.tweenFinalCardSpread2 (card.data);
			}
			
			// Clears the default-animation flag after a further 0.7 seconds.
			StartCoroutine( playSpread3(0.7f) );
		}

		/// <summary>
		/// The only place in this class that clears isGameOverAnim.
		/// </summary>
		private IEnumerator playSpread3 (float delay)
		{
			yield return new WaitForSeconds (delay);

			isGameOverAnim = false;
		}

		/// <summary>
		/// Tweens card to be a final spread win animation.
		/// </summary>
		/// <param name="uiCard">UI card.</param>
		public void tweenFinalCardSpread(int deck, UICard uiCard)
		{
			// Reparents the card onto the win animation layer and picks a random scatter point. It
			// records the start, scatter, center and deck positions that the later phases use.
			Vector3 startPosition = uiCard.transform.position;
			Vector3 endPosition = instance.gameBoard.uiDeck.transform.position; 

			uiCard.transform.SetParent( instance.gameBoard.winAnimationLayer.transform);
            uiCard.gameObject.SetActive(true);

			// The int overload of Random.Range excludes its maximum, so x falls in -280..299 and y
			// in -300..299, in the layer's local space.
			Vector3 randomPosition = new Vector3 (UnityEngine.Random.Range (-280, 300), UnityEngine.Random.Range (-300, 300), 0);

			uiCard.data.startPosition = startPosition;
			uiCard.data.randomPosition = randomPosition;
			uiCard.data.midPosition = new Vector3(0, 0, 0);
			uiCard.data.endPosition = endPosition;
			// The deck transform is recorded as the card's final parent.
			uiCard.data.parent = instance.gameBoard.uiDeck.transform;

			instance.tweenFinalCardSpread1 (uiCard.data);
		}

		/// <summary>
		/// Tweens card to be a final spread win animation.
		/// </summary>
		/// <param name="uiCard">UI card.</param>
		public void tweenFinalCardSpread1(TweenData tweenData)
		{
			tweenData.uiCard.transform.position = tweenData.startPosition;
			// The random spin, from -180 to 178 degrees, comes from the int overload and becomes a
			// float.
			float spin = UnityEngine.Random.Range (-180, 179);

			// The scatter starts after 0.5 s and runs 1.2 s with ease-in, alongside the spin
			// below.
			LeanTween.moveLocal(tweenData.uiCard.gameObject, tweenData.randomPosition, 1.2f)
				.setEase (LeanTweenType.easeInCubic)
				.setDelay(0.5f)
				.setOnUpdateParam(tweenData)
				.setOnUpdate((float value, object p) => { 
				TweenData d = (TweenData)p; 
			});

			LeanTween.rotate(tweenData.uiCard.gameObject, new Vector3(0f, 0f, spin), 1.2f)
				.setEase (LeanTweenType.easeInCubic)
				.setDelay(0.5f);
		}


		/// <summary>
		/// Tweens card to be a final spread win animation.
		/// </summary>
		public void tweenFinalCardSpread2(TweenData tweenData)
		{
			// The second phase: 0.5 s of waiting, 0.7 s to the layer's center, then
			// tweenEndSpread.
			LeanTween.moveLocal(tweenData.uiCard.gameObject, tweenData.midPosition, 0.7f).setEase (LeanTweenType.easeInCubic).setDelay(0.5f).setOnComplete((object p) => { 

				TweenData d = (TweenData)p; 

				instance.tweenEndSpread(d);
			}
			, tweenData);

			// Rotation returns to 0 during the same 0.7 seconds, so the cards arrive upright.
			LeanTween.rotate(tweenData.uiCard.gameObject, new Vector3 (0f, 0f, 0f), 0.7f).setEase (LeanTweenType.easeInCubic).setDelay(0.5f);
		}

		/// <summary>
		/// Tweens card to be a final spread win animation.
		/// </summary>
		/// <param name="uiCard">UI card.</param>
		public void tweenEndSpread(TweenData tweenData, float delay = 0.5f)
		{
			// The card first lands 320 units to the right of the deck, in world space, before
			// sliding onto it.
			Vector3 besideDeckPosition = tweenData.endPosition + new Vector3 (320, 0f, 0f);

			LeanTween.move( tweenData.uiCard.gameObject, besideDeckPosition, 0.3f ).setEase (LeanTweenType.easeInCubic).setDelay(delay)
				.setOnComplete((object p) => { 
					TweenData d = (TweenData)p; 
					
					instance.tweenEndSpread2(d);
				}
			, tweenData);
		}

		
		public void tweenEndSpread2(TweenData tweenData)
		{
			// The card turns face down before its last slide, so it rejoins the deck as a back.
			tweenData.uiCard.card.visible = false;
			tweenData.uiCard.bindUI (false);
			
			// After 0.5 s the card slides onto the deck over 0.3 s and goes back to the pool.
			LeanTween.move( tweenData.uiCard.gameObject, tweenData.endPosition, 0.3f ).setEase (LeanTweenType.easeInCubic).setDelay(0.5f)
				.setOnComplete((object p) => { 
				TweenData d = (TweenData)p; 
				
				UICardManager.instance.addCard(d.uiCard);
			}
			, tweenData);
		}
		#endregion

		#region music
		public void playMusic()
		{
			// Reset first, so with music off, or no track found, no replay stays scheduled.
			fMusicTimer = -1;

			if(SolitairePrefs.playMusic)
			{
				// The current theme's music plays when its sounds are unlocked and it has a clip;
				// otherwise the main theme's music plays.
				if (ThemeLoader.instance.curTheme.soundsUnlocked () != null && ThemeLoader.instance.curTheme.music != null) 
				{
					this.soundManager.music.clip = ThemeLoader.instance.curTheme.music;
					this.soundManager.music.loop = false;
					this.soundManager.music.Play();
					// The track does not loop. Update restarts it fMusicDelay seconds after it
					// ends. Example: a 120-second clip started at 10 s is replayed at 133 s.
					fMusicTimer = Time.realtimeSinceStartup + fMusicDelay + this.soundManager.music.clip.length;
				}
				else
				{
					// With no theme named "main", nothing plays and fMusicTimer stays at -1.
					ThemeData theme = ThemeLoader.instance.getTheme("main");
					if (theme != null) 
					{
						this.soundManager.music.clip = theme.music;
						this.soundManager.music.loop = false;
						this.soundManager.music.Play();
						fMusicTimer = Time.realtimeSinceStartup + fMusicDelay + this.soundManager.music.clip.length;
					}
				}
			}
		}

		/// <summary>
		/// Clearing the timer keeps Update from restarting the music.
		/// </summary>
		public void stopMusic()
		{
			this.soundManager.music.Stop();
			fMusicTimer = -1;
		}

		#endregion

		#region session data

		/// <summary>
		/// Sends the session data.
		/// </summary>
		public void sendSessionData()
		{
			// Without a client id the call retries every 2 seconds.
			if (string.IsNullOrEmpty (SolitaireClient.instance.ClientId)) 
			{
				LeanTween.delayedCall (this.gameObject, 2f, this.sendSessionData);
				return;
			}

			// After the token has been sent once, later calls send nothing at all.
			if (tokenSent) 
			{
				return;
			}

			Dictionary<string,object> eventAttrs = new Dictionary<string,object> ();

			string session_type = "NONE";
			// No FIRST_TIME key reports an install ("IN"). A key with any value other than "1"
			// reports an update ("UP"), and "1" reports "NONE". The key is then set to "1".
			string hasBeen = PlayerPrefs.GetString ("FIRST_TIME", string.Empty);
			if( string.IsNullOrEmpty( hasBeen ) )
			{
				session_type = "IN";
				PlayerPrefs.SetString ("FIRST_TIME", "1");
			}
			else if( hasBeen != "1" )
			{
				session_type = "UP";
				PlayerPrefs.SetString ("FIRST_TIME", "1");
			}

			// Temporary fix for overwritten store files
			if (string.IsNullOrEmpty (gameData.deviceToken) && PlayerPrefs.HasKey ("deviceToken")) 
			{
				// A token kept in PlayerPrefs fills in a missing one in gameData.
				gameData.deviceToken = PlayerPrefs.GetString ("deviceToken");
			}

			// A known token is saved to PlayerPrefs and marks the session data as sent. Calls
			// without a token still send an event, and later calls repeat it.
			if (!string.IsNullOrEmpty (gameData.deviceToken)) 
			{
				PlayerPrefs.SetString ("deviceToken", gameData.deviceToken);
				tokenSent = true;
			}

			eventAttrs ["session_type"] = session_type;
			eventAttrs ["backend_id"] = SolitaireClient.instance.ClientId;
			eventAttrs ["token_id"] = gameData.deviceToken;
			eventAttrs ["unique_id"] = SystemInfo.deviceUniqueIdentifier;
			eventAttrs ["advertiser_id"] = idfa;

			SolitaireClient.instance.TrackEvent ("SESSION_DATA", eventAttrs);
		}

		public void saveUnlockedStickerInfo()
		{
			string unlocked = ThemeConfig.getUnlockedStickerThemes ();
		}

		public void closeInterstitialShield()
		{
			SolitaireAdManager.instance.closeInterstitialShield ();
		}

		public void closeVideoAdShield()
		{
			SolitaireAdManager.instance.closeVideoAdShield ();
		}
		#endregion

		#region Rate Us code
		/// <summary>
		/// The rating prompt is allowed only when config does not disable it, the player has not
		/// rated, at least 2 boxes have been opened and no prompt came in the last 2 days.
		/// </summary>
		public bool checkRateUs()
		{
			if (Data.Opt<bool> (SolitaireClient.instance.config, "disableRateUs", false)) 
			{
				return false;
			}

			// if we already rated us
			if (UserState.hasRateUs) 
			{
				return false;
			}

			// nag window to only show after X games played
			if (UserState.boxesOpened < 2) 
			{
				return false;
			}

			// Don't show within 2 days of rate dialog being up
			int curDate = System.DateTime.Now.ToEpochDays();
			// Example: last prompt on day 100. On day 101, 100 > 99 blocks it; on day 102, 100 >
			// 100 is false, so it may show.
			if (UserState.lastRateUs > (curDate - 2)) 
			{
				return false;
			}

			return true;
		}
        #endregion

        #region Remove Ads Code
        /// <summary>
        /// The offer needs the "ReadyToPresentOffer" key. It then shows when no offer is on record
        /// (-1), or when ads are on and the last offer is more than 5 days old. This check does not
        /// update lastRemoveAds.
        /// </summary>
        public bool showRemoveAds()
        {
            if(!PlayerPrefs.HasKey("ReadyToPresentOffer"))
            {
                // not got adget offer
                return false;
            }

            // theres no last reove add
            if (UserState.lastRemoveAds == -1)
            {
                UnityEngine.Debug.Log(UserState.lastRemoveAds   + " UserState.lastRemoveAdsUserState.lastRemoveAdsUserState.lastRemoveAds");
                // true!
                return true;
            }

            // Example: last offer on day 100. Day 106 qualifies (100 < 101), but day 105 does not
            // (100 < 100 is false).
            int curDate = System.DateTime.Now.ToEpochDays();
            // if ads are shown and it's been more than 5 days since the last remove ads offer... show the removeadsPanel
            if (UserState.showAds && UserState.lastRemoveAds < (curDate - 5)) 
            {
                UnityEngine.Debug.Log("serState.showAds IS TRUE!!! or ITS BEEN A WHILE>>>>>");

                return true;
            }

            return false;
        }
        #endregion

        /// OnRateButtonClick
		public void OnRateButtonClick()
		{
			// Opens the app's store page through the Android market URI scheme and marks the
			// player as rated, so checkRateUs returns false from then on.
			Application.OpenURL( "market://details?id=com.velvovik.solitairejam" );
			UserState.hasRateUs = true;
		}		

		#region Assets and Prefab Funcs
		/// <summary>
		/// Instantiates every bundle asset whose path contains ".prefab", parents each under
		/// themeObject and returns the last one made. A null bundle returns null.
		/// </summary>
		public GameObject loadAssetBundle(ThemeData theme, AssetBundle bundle)
		{
			GameObject prefabToLoad = null;

			if( bundle )
			{
				string[] bundlePath = bundle.GetAllAssetNames();

				if( bundlePath != null )
				{
					for(int i = 0; i < bundlePath.Length; i++)
					{
						// A match anywhere in the path counts, not only at the end.
						int extensionIndex = bundlePath[i].IndexOf(".prefab");

						if(extensionIndex != -1)
						{
							prefabToLoad = (GameObject)GameObject.Instantiate(bundle.LoadAsset(bundlePath[i]), Vector3.zero, Quaternion.identity);

							if( prefabToLoad != null )
							{
								prefabToLoad.transform.SetParent(this.themeObject.transform);
							}
						}
					}
				}

				// Unload(false) frees the bundle itself but keeps assets already loaded from it,
				// so the instantiated prefabs stay intact.
				bundle.Unload(false);
			}

			return prefabToLoad;
		}

		/// <summary>
		/// Kils the asset.
		/// </summary>
		/// <param name="theme">Theme.</param>
		public void killAsset(GameObject theme)
		{
			// Destroy is deferred to the end of the frame, so the object still exists for the rest
			// of this frame.
			GameObject.Destroy( theme );			
			theme = null;
		}
		#endregion

		public void OnAd()
		{
            UnityEngine.Debug.Log("On Ad" );

			// Plays the zone 0 presentation when one is available; otherwise a tooltip tells the
			// player that no advert is available.
			if( AppOnboard.Instance.ShowPresentationForZoneIndex(0) )
			{
                UnityEngine.Debug.Log("On Ad playing" );
			}
			else
			{
                UnityEngine.Debug.Log("On Ad not available" );

				instance.gameBoard.showToopTip( string.Empty, GameDictionary.instance.getKey("TOOLTIP_NO_ADVERTS") );
			}
		}
	}
}
