// Stand-in for the "gs" client library's gs.connection.checker.ConnectionStatusEventArgs (server not rebuilt):
// what ConcreteAPI.OnConnectionStatusChange reports.
using System;

namespace gs.connection.checker {
	public class ConnectionStatusEventArgs : EventArgs {
		public bool ConnectionAvailable { get; private set; }

		public ConnectionStatusEventArgs( bool connectionAvailable ) {
			ConnectionAvailable = connectionAvailable;
		}
	}
}
