// Stand-in for the "gs" client library's JSON reader/writer (gs.json; server not rebuilt): System.Text.Json to and
// from a plain tree of Dictionary<string,object>, List<object>, string, long, double, bool and null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace gs.json {
	public static class JsonTree {
		static readonly JsonDocumentOptions readOptions = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
		static readonly JsonWriterOptions writeOptions = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		// Throws JsonException on text that is not JSON.
		public static object Read( string text ) {
			using( var doc = JsonDocument.Parse( text, readOptions ) )
				return toObject( doc.RootElement );
		}

		public static string Write( object value ) {
			using( var stream = new MemoryStream() ) {
				using( var writer = new Utf8JsonWriter( stream, writeOptions ) )
					write( writer, value );
				return Encoding.UTF8.GetString( stream.ToArray() );
			}
		}

		static object toObject( JsonElement e ) {
			switch( e.ValueKind ) {
				case JsonValueKind.Object:
					var d = new Dictionary<string, object>();
					foreach( var p in e.EnumerateObject() )
						d[p.Name] = toObject( p.Value );
					return d;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach( var item in e.EnumerateArray() )
						list.Add( toObject( item ) );
					return list;
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					long l;
					if( e.TryGetInt64( out l ) )
						return l;
					return e.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		static void write( Utf8JsonWriter w, object value ) {
			if( value == null ) {
				w.WriteNullValue();
			} else if( value is string ) {
				w.WriteStringValue( (string)value );
			} else if( value is bool ) {
				w.WriteBooleanValue( (bool)value );
			} else if( value is float ) {
				float f = (float)value;
				if( float.IsFinite( f ) ) w.WriteNumberValue( f ); else w.WriteNullValue();
			} else if( value is double ) {
				double v = (double)value;
				if( double.IsFinite( v ) ) w.WriteNumberValue( v ); else w.WriteNullValue();
			} else if( value is decimal ) {
				w.WriteNumberValue( (decimal)value );
			} else if( value is ulong ) {
				w.WriteNumberValue( (ulong)value );
			} else if( value is Enum || value is int || value is long || value is short || value is byte || value is uint || value is ushort || value is sbyte ) {
				w.WriteNumberValue( Convert.ToInt64( value, CultureInfo.InvariantCulture ) );
			} else if( value is IDictionary<string, object> ) {
				w.WriteStartObject();
				foreach( var pair in (IDictionary<string, object>)value ) {
					w.WritePropertyName( pair.Key );
					write( w, pair.Value );
				}
				w.WriteEndObject();
			} else if( value is IDictionary ) {
				w.WriteStartObject();
				foreach( DictionaryEntry entry in (IDictionary)value ) {
					w.WritePropertyName( Convert.ToString( entry.Key, CultureInfo.InvariantCulture ) );
					write( w, entry.Value );
				}
				w.WriteEndObject();
			} else if( value is IEnumerable ) {
				w.WriteStartArray();
				foreach( var item in (IEnumerable)value )
					write( w, item );
				w.WriteEndArray();
			} else {
				w.WriteStringValue( Convert.ToString( value, CultureInfo.InvariantCulture ) );
			}
		}
	}
}
