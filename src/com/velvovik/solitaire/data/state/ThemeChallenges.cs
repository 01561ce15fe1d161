/*
 * Keeps per-theme challenge progress under the "themeChallenges" state entry, keyed by theme name.
 * Both the entry and each theme's record are created on first access, and a save is requested when
 * either is created.
 */
using System.Collections.Generic;

using gs;
using gs.data;

using com.velvovik.soliatire;

namespace com.velvovik.solitaire.data.state
{
	public class ThemeChallenges
	{
		private static void save(bool forceUpdate = false)
		{
			if(!forceUpdate)
			{
				SolitaireClient.instance.startUpdate();
			}
			else
			{
				SolitaireClient.instance.doUpdate();
			}
		}

		public static IDictionary<string, object> themeChallenges
		{
			get 
			{
				IDictionary<string, object> _state = SolitaireClient.instance.state;
				
				if(!_state.ContainsKey("themeChallenges"))
				{
					_state["themeChallenges"] = new Dictionary<string,object>();
					save(false);
				}
				
				return _state["themeChallenges"] as IDictionary<string, object>;
			}
		}

		public static IDictionary<string, object> getChallengeData(string name)
		{
			if (!Data.Has(themeChallenges, name))
			{
				themeChallenges[name] = new Dictionary<string, object>();
				// A new record starts with the key "0" set to 0.
				Data.Set(themeChallenges[name], "0", 0);

				save(false);
			}

			// Returns the stored dictionary itself, so callers change state in place.
			return themeChallenges[name] as IDictionary<string, object>;
		}
	}
}
