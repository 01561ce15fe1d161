/*
 * Reads ad settings from the "ads" section of SolitaireClient.instance.config. Banners,
 * interstitials and videos default to shown when the section or key is missing, and
 * interstitialDelay defaults to 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using gs.data;
using com.velvovik.soliatire;

namespace com.velvovik.solitaire.data.state
{
	public class AdConfig
	{
		public AdConfig() {}

		/// <summary>
		/// Returns null when the config has no "ads" entry; each getter below checks for that.
		/// </summary>
		public static IDictionary<string, object> config {
			get {
				IDictionary<string, object> config = SolitaireClient.instance.config;

				if( config.ContainsKey( "ads" ) )
				{
					return config[ "ads" ] as IDictionary<string, object>;
				}

				return null;
			}
		}

		public static bool showBanners {
			get {
				
				if( config != null )
				{
					return config.Opt( "banner", true );
				}

				return true;
			}
		}

		public static bool showInterstitials {
			get {
				if( config != null )
				{
					return config.Opt( "interstitial", true );
				}

				return true;
			}
		}

		public static bool showVideos {
			get {
				if( config != null )
				{
					return config.Opt( "video", true );
				}

				return true;
			}
		}

		public static int interstitialDelay {
			get {
				if( config != null )
				{
					return config.Opt( "interstitialDelay", 0 );
				}

				return 0;
			}

		}
	}
}
