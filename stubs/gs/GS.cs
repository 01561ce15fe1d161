// Stand-in for the game server's "gs" client library, gs.GS (server not rebuilt): the entry point that starts the client.
using System;
using System.Collections.Generic;
using gs.api;
using gs.debug;

namespace gs {
	public static class GS {
		// The client, from Init on; null before.
		public static Client Api { get; private set; }

		// The client exists at once; Init completes on the next frame of the player loop, as after a network round trip.
		public static void Init( Dictionary<string, object> descriptor, Action onComplete ) {
			var client = new ConcreteAPI( descriptor );
			Api = client;
			UnityEngine.Host.NextFrame( () => {
				// The server is this stand-in, so it is reachable; reported once the game has subscribed.
				UnityEngine.Host.NextFrame( client.CheckConnection );
				if( onComplete != null )
					onComplete();
			} );
		}

		public static void Debug( DebugFlags flags, Action onComplete ) {
			var client = Api as ConcreteAPI;
			if( client != null && flags == DebugFlags.NVM_RESET )
				client.ResetState();
			if( onComplete != null )
				onComplete();
		}
	}
}
