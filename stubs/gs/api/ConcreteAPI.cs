// Stand-in for the "gs" client library's gs.api.ConcreteAPI (server not rebuilt): the client, with the server's
// part done locally: the state is kept as JSON in Application.persistentDataPath, the config is config0.
using System;
using System.Collections.Generic;
using System.IO;
using gs.analytics;
using gs.api.dlc;
using gs.connection.checker;
using gs.crm;
using gs.data;

namespace gs.api {
	public class ConcreteAPI : Client {
		const string STATE_FILE = "gs_state.json";
		const string CLIENT_FILE = "gs_client.json";

		public event EventHandler OnStateChange;
		public event EventHandler OnConfigChange;
		public event EventHandler OnConnectionStatusChange;

		readonly string folder;
		readonly Dictionary<string, object> state0;
		readonly Dictionary<string, object> identity;
		readonly Dictionary<string, object> state;
		readonly Dictionary<string, object> config;
		bool stateChangePending;

		public ConcreteAPI( Dictionary<string, object> descriptor ) {
			folder = UnityEngine.Application.persistentDataPath;
			Directory.CreateDirectory( folder );

			state0 = Data.Opt<IDictionary<string, object>>( descriptor, "state0" ) as Dictionary<string, object> ?? new Dictionary<string, object>();
			state = read( STATE_FILE ) ?? copy( state0 );
			config = copy( Data.Opt<IDictionary<string, object>>( descriptor, "config0" ) as Dictionary<string, object> ?? new Dictionary<string, object>() );

			identity = read( CLIENT_FILE ) ?? new Dictionary<string, object>();
			if( string.IsNullOrEmpty( identity.Opt<string>( "clientId" ) ) ) {
				identity["clientId"] = Guid.NewGuid().ToString( "N" );
				write( CLIENT_FILE, identity );
			}

			Analytics = new Analytics();
			DLC = new DLCManager();
			CRM = new CustomerRelationshipManager();
		}

		public IDictionary<string, object> State { get { return state; } }
		public IDictionary<string, object> Config { get { return config; } }
		public Analytics Analytics { get; private set; }
		public DLCManager DLC { get; private set; }
		public CustomerRelationshipManager CRM { get; private set; }

		public string ClientId { get { return identity.Opt<string>( "clientId" ); } }

		public string SocialId {
			get { return identity.Opt<string>( "socialId" ); }
			set {
				identity["socialId"] = value;
				write( CLIENT_FILE, identity );
			}
		}

		public bool IsSocialConnected { get { return !string.IsNullOrEmpty( SocialId ); } }

		public void SetIdentifier( string key, string value ) {
			identity.Set( "identifiers." + key, value );
			write( CLIENT_FILE, identity );
		}

		// Saves the state; the server's answer (OnStateChange) comes on the next frame, once for all
		// the updates made in one frame.
		public void Update() {
			write( STATE_FILE, state );
			stateChanged();
		}

		// The debug "NVM reset": the state goes back to state0, in the same dictionary so that holders of it see the reset.
		public void ResetState() {
			state.Clear();
			foreach( var pair in copy( state0 ) )
				state[pair.Key] = pair.Value;
			File.Delete( Path.Combine( folder, STATE_FILE ) );
			stateChanged();
		}

		// The stand-in is the server, so the server is always reachable.
		public void CheckConnection() {
			if( OnConnectionStatusChange != null )
				OnConnectionStatusChange( this, new ConnectionStatusEventArgs( true ) );
		}

		void stateChanged() {
			if( stateChangePending )
				return;
			stateChangePending = true;
			UnityEngine.Host.NextFrame( () => {
				stateChangePending = false;
				if( OnStateChange != null )
					OnStateChange( this, EventArgs.Empty );
			} );
		}

		static Dictionary<string, object> copy( Dictionary<string, object> d ) {
			return JSON.Parse<Dictionary<string, object>>( JSON.Stringify( d ) );
		}

		Dictionary<string, object> read( string name ) {
			string path = Path.Combine( folder, name );
			return File.Exists( path ) ? JSON.Parse<Dictionary<string, object>>( File.ReadAllText( path ) ) : null;
		}

		void write( string name, Dictionary<string, object> d ) {
			File.WriteAllText( Path.Combine( folder, name ), JSON.Stringify( d ) );
		}
	}
}
