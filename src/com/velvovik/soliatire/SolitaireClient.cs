/*
 * Wraps the game-services client. It initialises the client once from a descriptor built here plus
 * the caller's saved config and state JSON, and passes the client's state, config and connection
 * changes on as plain C# events. Analytics go to both the service and Facebook. After
 * initialisation, Update runs a countdown started by startUpdate and then pushes a client update.
 * A blocking HTTP probe sets the connection status first, and connection-status events keep it
 * current afterwards.
 */
using System;
using System.Collections.Generic;
using System.Net;
using gs;
using gs.api;
using gs.connection;
using gs.connection.checker;
using gs.data;
using gs.analytics;
using gs.util;
using gs.api.dlc;
using com.velvovik.solitaire;
using UnityEngine;

namespace com.velvovik.soliatire {

	public class SolitaireClient
	{
		/// <summary>
		/// Also written into the descriptor's appId.
		/// </summary>
		public const string APP_ID = "3038";

		/// <summary>
		/// These are raised only after the client property's first read has attached the handlers
		/// below.
		/// </summary>
		public event Action StateSynced;
		public event Action ConfigChanged;
		public event Action connectionChanged;

		private bool m_serviceInit = false;
		private Client m_client = null;
		//our logger
		private gs.log.Logger logger = LoggerFactory.GetLogger<SolitaireClient>();

		private static SolitaireClient _instance;

		private bool m_inited;

		private bool _connected;

		bool scheduleUpdate;

		/// <summary>
		/// The countdown in seconds, consumed by Update.
		/// </summary>
		float updateTimer = 10.0f;

		/// <summary>
		/// Zero or below means not yet loaded. Update copies "updateTimerDelay" from config while
		/// it stays at 0 or below; for example a config value of 30 makes each startUpdate wait
		/// about 30 s.
		/// </summary>
		public float updateTimerDelay = 0.0f;

		public static SolitaireClient instance
		{
			get
			{
				if (_instance == null) {
					_instance = new SolitaireClient ();
				}
				return _instance;
			}
		}

		public void initClient(Action onCompleteCallback, string configJson, string stateJson)
		{
			// Initialisation runs once per process. Later calls change nothing and never invoke
			// their callback.
			if (!m_serviceInit) {

                Debug.Log ("Initializing GS");
				Inited = false;
				m_serviceInit = true;

				// The probe runs synchronously before GS.Init, so isConnected has a value before
				// initialisation completes.
				PerformInitialCheck ();

				// Inited becomes true and the callback runs only after DLC has started.
				GS.Init (initDescriptor(configJson, stateJson) , () => {
					Debug.Log("Initializing GS: complete");
					client.DLC.Start();
					Inited = true;
					if(onCompleteCallback != null){
						onCompleteCallback.Invoke();
					}
				});
			}
		}

		/// <summary>
		/// Starts out assuming a connection. Only a missing response or a timeout marks it offline,
		/// so an HTTP error that has a response still counts as connected. Exceptions other than
		/// WebException propagate.
		/// </summary>
		public void PerformInitialCheck()
		{
			HttpWebRequest request = WebRequest.Create("http://cache.solitaire-backend.example/crossdomain.xml") as HttpWebRequest;
			_connected = true;
			try
			{
				HttpWebResponse response = request.GetResponse() as HttpWebResponse;
				response.Close();
			}
			catch (WebException ex)
			{
				if (ex.Response == null || ex.Status == WebExceptionStatus.Timeout)
				{
					_connected = false;
				}
			}
		}

		private Dictionary<string, object> initDescriptor(string configJson, string stateJson)
		{
			string platform = PlatformUtils.GetPlatform();
			// The template uses single quotes and doubled braces so string.Format can fill it.
			// Every single quote, including any inside the filled-in values, is then turned into a
			// double quote to make JSON.
			var descriptor = string.Format(@"
			    {{
					'gameId'  : 'instant-solitaire',
					'appId'  : '{0}',
					'version' : 2,
					'appVersion' : '{1}',
					'package' : 'com.example.solitaire',
					'reset' : false,
					'syncOps' : {{
					}},
					'asyncOps' : {{
					}},
					'analytics': {{ 'id': 3038 }},
					'platform' : '{2}',
					'http' : {{ 'url' : 'https://instant-solitaire.game-services.example/gs/' }},
                    'crm' : {{'url' : 'https://crm.game-services.example'}}
				}}", APP_ID, TrackedBundleVersion.Current, platform);

			descriptor = descriptor.Replace ('\'', '"');
			var descriptorData = JSON.Parse<Dictionary<string, object>>(descriptor);
			// The caller's JSON strings are parsed and attached as the initial config and state.
			descriptorData["config0"] = JSON.Parse<Dictionary<string, object>>(configJson);
			descriptorData["state0"] = JSON.Parse<Dictionary<string, object>>(stateJson);

			Data.Set(descriptorData, "store", "android");
			Data.Set(descriptorData, "idfa", MainGame.instance.idfa);
			Data.Set(descriptorData, "osVersion", "Android");
			Data.Set(descriptorData, "deviceId", SystemInfo.deviceUniqueIdentifier);
			Data.Set(descriptorData, "locale", Locale);
			Data.Set(descriptorData, "analytics.server", "https://analytics.game-services.example");
			Data.Set (descriptorData, "unlockedLevelId", 0);

			return descriptorData;
		}
			
		/// <summary>
		/// Fetches GS.Api on first read and attaches the handlers just once, because m_client is
		/// non-null afterwards.
		/// </summary>
		public Client client
		{
			get
			{
				if (m_client == null)
				{
					m_client = GS.Api;
					m_client.OnStateChange += OnStateChanged;
					m_client.OnConfigChange += OnConfigChanged;
					((ConcreteAPI)m_client).OnConnectionStatusChange += OnConnectionStatusChanged;
				}

				return m_client;
			}
		}
			
		public bool Inited
		{
			get
			{ return m_inited; }

			private set
			{ m_inited = value; }
		}

		private void OnConnectionStatusChanged(object sender, EventArgs e)
		{
			// Any argument type other than ConnectionStatusEventArgs throws InvalidCastException
			// here.
			var statusArgs = (ConnectionStatusEventArgs)e;
			this._connected = statusArgs.ConnectionAvailable;
			if (this.connectionChanged != null)
				this.connectionChanged ();
		}

		private void OnStateChanged(object sender, EventArgs e)
		{
			if (this.StateSynced != null)
				this.StateSynced ();
		}

		private void OnConfigChanged(object sender, EventArgs e)
		{
			if(this.ConfigChanged != null)
				this.ConfigChanged();
		}

		public IDictionary<string, object> state
		{
			get
			{ return client.State; }
		}

		public IDictionary<string, object> config
		{
			get
			{ return client.Config; }
		}

		public Analytics analytics
		{
			get
			{ return client.Analytics; }
		}

		public string ClientId
		{
			get
			{
				// Stays empty until initialisation completes.
				if(Inited)
				{ return client.ClientId; }

				return string.Empty;
			}
		}

		public void SetDeviceToken(string deviceToken)
		{
			client.SetIdentifier("deviceToken", deviceToken);
			MainGame.instance.sendSessionData ();
		}

		public void SetSocialConnect(string id){
			Debug.Log ("SetSocialConnect: " + id);
			// The id is stored with an "fb" prefix, and a client update is pushed straight away.
			client.SocialId = "fb"+id;
			client.Update();
		}

		public bool isSocialConnected {
			get{return client.IsSocialConnected;}
		}

		public string Locale{
			get{
				// Uses the SystemLanguage enum name, with any underscores turned into hyphens.
				string lang = Application.systemLanguage.ToString();
				return lang.Replace ("_", "-");
			}
		}

		public void TrackEvent(string eventType, Dictionary<string, object> data = null)
		{
			analytics.TrackEvent (eventType, data);
			Facebook.Unity.FB.LogAppEvent (eventType, null, data);
		}

		public void TrackMTX(MTXTrackingData data, Action<bool> callback)
		{
			analytics.TrackMTX (data, callback);
		}

		public bool isConnected
		{
			get
			{ return _connected; }
		}

		/// <summary>
		/// Does nothing until Inited. With a delay of 10 and dt of 0.016, doUpdate runs after about
		/// 626 frames, once the timer drops below zero.
		/// </summary>
		public void Update(float dt)
		{
			if(Inited)
			{
				IDictionary<string, object> config = instance.config;

				if (updateTimerDelay <= 0f && config.ContainsKey("updateTimerDelay")) {
					updateTimerDelay = Data.Opt<float> (config, "updateTimerDelay", 10.0f);
				}

				if (scheduleUpdate) {
					updateTimer -= dt;
					if (updateTimer < 0.0f) {
						doUpdate ();
						scheduleUpdate = false;
					}
				}
			}
		}

		/// <summary>
		/// Restarts the countdown from updateTimerDelay. Calling it again before the countdown ends
		/// resets it, and with a delay of 0 the update fires on the next Update with a positive dt.
		/// </summary>
		public void startUpdate()
		{
			scheduleUpdate = true;
			updateTimer = updateTimerDelay;
		}

		/// <summary>
		/// Pushes an update right away and cancels any pending countdown.
		/// </summary>
		public void doUpdate()
		{
			instance.client.Update();
			scheduleUpdate = false;
		}

	}


}
