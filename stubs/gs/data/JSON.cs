// Stand-in for the "gs" client library's gs.data.JSON (server not rebuilt): objects come back as
// Dictionary<string,object>, arrays as List<object>, integral numbers as long, others as double.
using System.Text.Json;
using gs.json;

namespace gs.data {
	public static class JSON {
		// Text that is not JSON, or JSON of another shape than T, gives default(T).
		public static T Parse<T>( string text ) {
			if( text == null )
				return default( T );
			try {
				object value = JsonTree.Read( text );
				return value is T ? (T)value : default( T );
			} catch( JsonException e ) {
				UnityEngine.Debug.Log( "JSON.Parse: " + e.Message );
				return default( T );
			}
		}

		public static string Stringify( object value ) {
			return JsonTree.Write( value );
		}
	}
}
