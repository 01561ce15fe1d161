/*
 * Reads tutorial settings from the optional "tutorial" section of the client config.
 */
using System.Collections.Generic;

using UnityEngine;

using gs;
using gs.data;

using com.velvovik.soliatire;

namespace com.velvovik.solitaire.data.state
{
	public class TutorialConfig
	{
		public static IDictionary<string, object> config
		{
			get 
			{
				IDictionary<string, object> _config = SolitaireClient.instance.config;
				
				if(_config.ContainsKey("tutorial"))
				{
					return _config["tutorial"] as IDictionary<string, object>;
				}
				else
				{
					return null;
				}
			}
		}
		
		public static bool active
		{
			get
			{
				// The section getter runs twice here, once for the check and once for the read.
				if(config != null)
				{
					return Data.Opt<bool>(config, "active", false);
				}

				return false;
			}
		}

		public static int dailyChallengeGames
		{
			get
			{
				// With a section present, a missing "dailyChallengeGames" gives 1; with no section
				// at all the result is 0.
				if(config != null)
				{
					return Data.Opt<int>(config, "dailyChallengeGames", 1);
				}
				
				return 0;
			}
		}
	}
}
