// Stand-in for the "gs" client library's gs.log.Logger (server not rebuilt): a named logger; the game holds
// one (SolitaireClient.logger) but logs nothing through it.
namespace gs.log {
	public class Logger {
		public string name { get; private set; }

		public Logger( string name ) {
			this.name = name;
		}
	}
}
