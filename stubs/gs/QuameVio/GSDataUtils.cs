// Stand-in for QuameVio.PandaPop.GS2.GSDataUtils (the gs client's helpers; server not rebuilt): typed reads of
// a state or config dictionary, on top of gs.data.Data.
using System.Collections.Generic;
using gs.data;

namespace QuameVio.PandaPop.GS2 {
	public static class GSDataUtils {
		// The stored list itself, so that what a caller adds to it is saved with the state.
		public static List<object> GetArray( IDictionary<string, object> d, string key, List<object> dflt = null ) {
			return Data.Opt( d, key, dflt );
		}

		public static string GetString( IDictionary<string, object> d, string key, string dflt ) {
			return Data.Opt( d, key, dflt );
		}

		public static Dictionary<string, object> GetDataObject( IDictionary<string, object> d, string key, Dictionary<string, object> dflt ) {
			return Data.Opt( d, key, dflt );
		}
	}
}
