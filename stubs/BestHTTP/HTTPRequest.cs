// Stand-in for the BestHTTP library's HTTPRequest (not rebuilt): a GET through System.Net.Http whose progress and end reach the player loop.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP {
	public delegate void OnRequestFinishedDelegate( HTTPRequest originalRequest, HTTPResponse response );
	public delegate void OnDownloadProgressDelegate( HTTPRequest originalRequest, long downloaded, long downloadLength );

	public enum HTTPRequestStates { Initial, Processing, Finished, Error, ConnectionTimedOut, TimedOut }

	public class HTTPRequest {
		static readonly HttpClient client = new HttpClient( new SocketsHttpHandler { ConnectTimeout = TimeSpan.FromSeconds( 20 ) } ) { Timeout = TimeSpan.FromSeconds( 60 ) };

		readonly Uri uri;
		public OnDownloadProgressDelegate OnProgress;
		readonly OnRequestFinishedDelegate callback;

		public HTTPRequestStates State { get; private set; }

		public HTTPRequest( Uri uri, OnRequestFinishedDelegate callback ) {
			this.uri = uri;
			this.callback = callback;
		}

		public HTTPRequest Send() {
			State = HTTPRequestStates.Processing;
			Task.Run( fetch );
			return this;
		}

		// Runs off the player loop; progress and the end are handed to it with Host.NextFrame.
		async Task fetch() {
			HttpResponseMessage message = null;
			try {
				message = await client.GetAsync( uri, HttpCompletionOption.ResponseHeadersRead );
				long length = message.Content.Headers.ContentLength ?? 0;
				var data = new MemoryStream();
				using( Stream stream = await message.Content.ReadAsStreamAsync() ) {
					var buffer = new byte[16384];
					int read;
					while( ( read = await stream.ReadAsync( buffer, 0, buffer.Length ) ) > 0 ) {
						data.Write( buffer, 0, read );
						long downloaded = data.Length;
						Host.NextFrame( () => {
							if( OnProgress != null )
								OnProgress( this, downloaded, length );
						} );
					}
				}
				var response = new HTTPResponse( (int)message.StatusCode, data.ToArray() );
				finish( HTTPRequestStates.Finished, response );
			} catch( Exception e ) {
				Debug.Log( "HTTPRequest " + uri + ": " + e.Message );
				bool timeout = e is OperationCanceledException || e.InnerException is TimeoutException;
				// A failure gives no response; a timeout before any answer is the connection's.
				finish( !timeout ? HTTPRequestStates.Error : message == null ? HTTPRequestStates.ConnectionTimedOut : HTTPRequestStates.TimedOut, null );
			} finally {
				if( message != null )
					message.Dispose();
			}
		}

		void finish( HTTPRequestStates state, HTTPResponse response ) {
			Host.NextFrame( () => {
				State = state;
				if( callback != null )
					callback( this, response );
			} );
		}
	}
}
