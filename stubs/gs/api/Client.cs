// Stand-in for the "gs" client library's gs.api.Client (server not rebuilt): what the game reads and calls on the client.
using System;
using System.Collections.Generic;
using gs.analytics;
using gs.api.dlc;
using gs.crm;

namespace gs.api {
	public interface Client {
		event EventHandler OnStateChange;
		event EventHandler OnConfigChange;

		IDictionary<string, object> State { get; }
		IDictionary<string, object> Config { get; }
		Analytics Analytics { get; }
		DLCManager DLC { get; }
		CustomerRelationshipManager CRM { get; }
		string ClientId { get; }
		string SocialId { get; set; }
		bool IsSocialConnected { get; }

		void SetIdentifier( string key, string value );
		void Update();
	}
}
