// Stand-in for the "gs" client library's gs.data.Data (server not rebuilt): typed reads and writes on the
// Dictionary<string,object> trees that JSON gives. A key may be a dotted path ("analytics.server").
using System;
using System.Collections.Generic;
using System.Globalization;

namespace gs.data {
	public static class Data {
		// The value at key as T: JSON numbers are converted to the asked number type; a null dictionary,
		// a null or missing key, a null value or a value of another type gives dflt.
		public static T Opt<T>( this IDictionary<string, object> d, string key, T dflt = default( T ) ) {
			object value;
			if( !find( d, key, out value ) || value == null )
				return dflt;
			if( value is T )
				return (T)value;
			if( isNumber( value ) && isNumberType( typeof( T ) ) ) {
				try {
					return (T)Convert.ChangeType( value, typeof( T ), CultureInfo.InvariantCulture );
				} catch( OverflowException ) {
					return dflt;
				}
			}
			return dflt;
		}

		// The same, on a value that may be a dictionary (an element of a list, an indexer's value).
		public static T Opt<T>( object d, string key, T dflt = default( T ) ) {
			return Opt( d as IDictionary<string, object>, key, dflt );
		}

		// Writes value at key; a dotted key writes inside the nested dictionaries, creating them.
		// A null dictionary or key writes nothing.
		public static void Set<T>( this IDictionary<string, object> d, string key, T value ) {
			if( d == null || key == null )
				return;
			if( !d.ContainsKey( key ) ) {
				string[] path = key.Split( '.' );
				for( int i = 0; i < path.Length - 1; i++ ) {
					object next;
					var inner = d.TryGetValue( path[i], out next ) ? next as IDictionary<string, object> : null;
					if( inner == null ) {
						inner = new Dictionary<string, object>();
						d[path[i]] = inner;
					}
					d = inner;
				}
				key = path[path.Length - 1];
			}
			d[key] = value;
		}

		public static void Set<T>( object d, string key, T value ) {
			Set( d as IDictionary<string, object>, key, value );
		}

		public static bool Has( this IDictionary<string, object> d, string key ) {
			object value;
			return find( d, key, out value );
		}

		public static bool Has( object d, string key ) {
			return Has( d as IDictionary<string, object>, key );
		}

		// A key that the dictionary holds as it is wins over the same key read as a dotted path.
		static bool find( IDictionary<string, object> d, string key, out object value ) {
			value = null;
			if( d == null || key == null )
				return false;
			if( d.TryGetValue( key, out value ) )
				return true;
			string[] path = key.Split( '.' );
			if( path.Length == 1 )
				return false;
			object cur = d;
			foreach( string part in path ) {
				var inner = cur as IDictionary<string, object>;
				if( inner == null || !inner.TryGetValue( part, out cur ) ) {
					value = null;
					return false;
				}
			}
			value = cur;
			return true;
		}

		static bool isNumber( object value ) {
			return value is int || value is long || value is float || value is double || value is decimal
				|| value is short || value is byte || value is uint || value is ulong || value is ushort || value is sbyte;
		}

		static bool isNumberType( Type t ) {
			return t == typeof( int ) || t == typeof( long ) || t == typeof( float ) || t == typeof( double ) || t == typeof( decimal )
				|| t == typeof( short ) || t == typeof( byte ) || t == typeof( uint ) || t == typeof( ulong ) || t == typeof( ushort ) || t == typeof( sbyte );
		}
	}
}
