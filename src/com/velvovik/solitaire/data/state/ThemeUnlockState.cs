/*
 * Gives access to per-theme unlock records in the "themeState" state entry, keyed by theme name.
 * Reading themeState makes sure a "main" record exists with "unlocked" set to true. It requests a
 * save on every read, not only when something is created.
 */
using System.Collections.Generic;

using UnityEngine;

using gs;
using gs.data;

using com.velvovik.soliatire;

namespace com.velvovik.solitaire.data.state
{
	public class ThemeUnlockState
	{	
		public static IDictionary<string, object> themeState
		{
			get 
			{
				IDictionary<string, object> _state = SolitaireClient.instance.state;

				if(!_state.ContainsKey("themeState"))
				{
					_state["themeState"] = new Dictionary<string,object>();
					save(false);
				}

				IDictionary<string, object> unlocksByTheme = _state["themeState"] as IDictionary<string, object>;

				if(!unlocksByTheme.ContainsKey("main"))
				{
					unlocksByTheme["main"] = new Dictionary<string, object>();
					Data.Set(unlocksByTheme["main"], "unlocked", true);

					save(false);
				}

				// This is set again on every read, so a stored false for "main" is overwritten.
				Data.Set(unlocksByTheme["main"], "unlocked", true);

				save(false);

				return unlocksByTheme;
			}
		}

		public static void save(bool forceUpdate = false)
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
		
		public static IDictionary<string, object> getThemeUnlock(int theme)
		{
			// Finds the theme's config by its "index" field, then reads the unlock record stored
			// under that theme's name.
			IDictionary<string, object> config = ThemeConfig.getTheme(theme);
		
			string name = Data.Opt<string>(config, "name");

			return Data.Opt<IDictionary<string, object>>(themeState, name);
		}

		public static IDictionary<string, object> getThemeUnlock(string name)
		{
			return Data.Opt<IDictionary<string, object>>(themeState, name);
		}
	}
}
