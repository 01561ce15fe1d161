/*
 * Looks up theme definitions in the "themes" array of the client config, either by their numeric
 * "index" field or by "name". It also finds a theme's challenges unlock and builds a
 * comma-separated list of theme names whose sticker unlocks the player owns.
 * getUnlockedStickerThemes joins this config with ThemeUnlockState, matching each owned unlock
 * index against the position of a stickers entry in the theme's unlocks array.
 */
using System;
using System.Collections.Generic;

using gs.data;

using QuameVio.PandaPop.GS2;

using com.velvovik.soliatire;

namespace com.velvovik.solitaire.data.state
{
	public class ThemeConfig
	{
		public static List<object> themes
		{
			get
			{
				return GSDataUtils.GetArray(SolitaireClient.instance.config as Dictionary<string, object>, "themes", null);
			}
		}

		public static IDictionary<string, object> getTheme(int index)
		{
			// The themes property is read again on each loop test. The first theme whose "index"
			// field matches is returned; its position in the array plays no part.
			for(int c = 0; c < themes.Count; c++)
			{
				IDictionary<string, object> theme = themes[c] as IDictionary<string, object>;

				if(Data.Has(theme, "index") && Data.Opt<int>(theme, "index", 0) == index)
				{
					return theme;
				}
			}
			
			// fail
			return null;	
		}

		public static IDictionary<string, object> getTheme(string name)
		{
			for(int c = 0; c < themes.Count; c++)
			{
				IDictionary<string, object> theme = themes[c] as IDictionary<string, object>;
				
				// Names must match exactly; with duplicate names the first one is returned.
				if(Data.Has(theme, "name") && Data.Opt<string>(theme, "name", null) == name)
				{
					return theme;
				}
			}

			// fail
			return null;
		}

		public static IDictionary<string, object> getChallenges(string name)
		{
		    IDictionary<string, object> selectedTheme = getTheme(name);
		    // No theme of this name, or one without "unlocks", gives null.
		    List<object> unlocks = GSDataUtils.GetArray(selectedTheme as Dictionary<string, object>, "unlocks", null);

		    for (int c = 0; unlocks != null && c < unlocks.Count; c++)
		    {
		        IDictionary<string, object> unlock = unlocks[c] as Dictionary<string, object>;
                // Returns only the first unlock of type "challenges".
                if (Data.Opt<string>(unlock, "type", null) == "challenges")
		        {
		            return unlock;
		        }
		    }

		    return null;
		}

		public static string getUnlockedStickerThemes()
		{
			string themeStr = "";
			List<object> themeArr = themes;
			// The theme at array position 0 is added by name with no unlock check; later themes
			// need an owned stickers unlock.
			for (int t = themes.Count, i = 0; i < t; i++)
			{
				IDictionary<string, object> selectedTheme = themeArr[i] as IDictionary<string, object>;
				
				if (selectedTheme == null)
					continue;
				
				if (i == 0)
				{			
					themeStr += Data.Opt<string>(selectedTheme, "name");
				}
				else
				{
					List<object> unlocks = GSDataUtils.GetArray(selectedTheme as Dictionary<string, object>, "unlocks", null);
					if (unlocks != null)
					{
						for (int j = 0; j < unlocks.Count; j++)
						{
							IDictionary<string, object> unlock = unlocks[j] as Dictionary<string, object>;

							if (unlock != null && Data.Opt<string>(unlock, "type", null) == "stickers")
							{
								// This passes the array position i, but getThemeUnlock(int) looks
								// for the theme whose "index" field equals it, so the two must
								// agree.
								IDictionary<string, object> unlockState = ThemeUnlockState.getThemeUnlock(i);
								
								List<object> unlockList = GSDataUtils.GetArray(unlockState as Dictionary<string, object>, "unlocks", null);
								if (unlockList != null)
								{
									for (int k = 0; k < unlockList.Count; k++)
									{
										int index = Convert.ToInt32(unlockList[k]);
										
										// An owned unlock index equal to j, the position of this
										// stickers entry, adds the name. For example, unlocks
										// [challenges, stickers] with owned [1] adds ",Name".
										if (index == j)
										{
											// Each later name gets a leading comma, so if theme 0
											// is skipped as null the result starts with a comma.
											themeStr += ","+Data.Opt<string>(selectedTheme, "name");
										}
									}
								}
							}
						}
					}
				}
			}
			
			return themeStr;
		}
	}
}
