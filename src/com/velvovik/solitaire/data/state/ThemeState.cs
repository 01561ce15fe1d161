/*
 * Stores the selected theme, background and card back as integers in the "theme" state entry,
 * which is created on first read. Each setter writes its key and then asks for an update through
 * startUpdate.
 */
using System.Collections.Generic;

using gs.data;

using com.velvovik.soliatire;

namespace com.velvovik.solitaire.data.state
{
	public class ThemeState
	{
		public static IDictionary<string, object> theme
		{
			get
			{
				IDictionary<string, object> _state = SolitaireClient.instance.state;
				if(!_state.ContainsKey("theme"))
				{
					_state["theme"] = new Dictionary<string,object>();
					save(false);
				}
				return _state["theme"] as IDictionary<string, object>;
			}
		}

		/// <summary>
		/// forceUpdate true calls doUpdate instead; every caller in this class passes false.
		/// </summary>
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
		
		public static int curTheme
		{
			get
			{
				// No fallback is passed, so an unset key gives whatever Data.Opt returns for a
				// missing int.
				return Data.Opt<int>(theme, "curTheme");
			}
			set
			{
				Data.Set(theme, "curTheme", value);

				save(false);
			}
		}

		public static int background
		{
			get
			{
				return Data.Opt<int>(theme, "background");
			}
			set
			{
				Data.Set(theme, "background", value);

				save(false);
			}
		}
		
		public static int cardback
		{
			get
			{
				return Data.Opt<int>(theme, "cardback");
			}
			set
			{
				Data.Set(theme, "cardback", value);

				save(false);
			}
		}
	}
}
