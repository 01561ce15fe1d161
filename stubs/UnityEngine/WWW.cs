// Stand-in for Unity's UnityEngine.WWW (engine not rebuilt): a GET through System.Net.Http in the background, yieldable in a coroutine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;

namespace UnityEngine {
	public class WWW : CustomYieldInstruction, IDisposable {
		static readonly HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds( 30 ) };
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool done;
		volatile string m_error;
		byte[] m_bytes = new byte[0];

		// Each URL asked for, oldest first.
		public static readonly List<string> requestedUrls = new List<string>();

		public WWW( string url ) {
			requestedUrls.Add( url );
			fetch( url );
		}

		// A failure (an unresolved host, a bad status) leaves error set; nothing is thrown.
		async void fetch( string url ) {
			try {
				Uri uri = new Uri( url );
				if( uri.IsFile ) {
					m_bytes = File.ReadAllBytes( uri.LocalPath );
				} else {
					using( HttpResponseMessage response = await client.GetAsync( uri, cancel.Token ) ) {
						m_bytes = await response.Content.ReadAsByteArrayAsync();
						if( !response.IsSuccessStatusCode ) {
							m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
						}
					}
				}
			} catch( Exception e ) {
				m_error = e.Message;
			}
			done = true;
		}

		public bool isDone {
			get { return done; }
		}

		public float progress {
			get { return done ? 1f : 0f; }
		}

		// null on success.
		public string error {
			get { return done ? m_error : null; }
		}

		public byte[] bytes {
			get { return done ? m_bytes : new byte[0]; }
		}

		public override bool keepWaiting {
			get { return !done; }
		}

		public void Dispose() {
			cancel.Cancel();
		}
	}
}
