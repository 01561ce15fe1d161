/*
 * Static read-only views of the "dailyChallenge" section of the client config: bonus stars and
 * coins, three scoring thresholds, three coin rewards and the deck list. Each getter looks the
 * section up again, so nothing is cached between calls.
 */
using System.Collections.Generic;

using QuameVio.PandaPop.GS2;

using gs.data;

using com.velvovik.soliatire;

namespace com.velvovik.solitaire.data.state
{
	public class DailyChallengeConfig
	{
		public static IDictionary<string, object> config
		{
			get 
			{
				return (SolitaireClient.instance.config["dailyChallenge"] as IDictionary<string, object>);
			}
		}

		public static int bonusStars
		{
			get
			{
				// A missing "bonus" section gives 0. A present section without "stars" gives the
				// fallback 25, so the two cases differ.
				if (config.ContainsKey("bonus"))
				{
					return Data.Opt<int>(config["bonus"], "stars", 25);
				}
				else
				{
					return 0;
				}
			}
		}

		public static int bonusCoins
		{
			get
			{
				if (config.ContainsKey("bonus"))
				{
					return Data.Opt<int>(config["bonus"], "coins", 250);
				}
				else
				{
					return 0;
				}
			}
		}

		public static int[] scoringLevels
		{
			get
			{
				// The keys "1" to "3" map to array slots 0 to 2. With no "scoring" section all
				// three slots are 0.
				if (config.ContainsKey("scoring"))
				{
					return new int[]
						{
							Data.Opt<int>(config["scoring"], "1", 25),
							Data.Opt<int>(config["scoring"], "2", 25),
							Data.Opt<int>(config["scoring"], "3", 25)
						};
				}
				else
				{
					return new int[]{0, 0, 0};
				}
			}
		}

		public static int[] scoringCoins
		{
			get
			{
				if (config.ContainsKey("rewards"))
				{
					return new int[]
					{
						Data.Opt<int>(config["rewards"], "1", 25),
						Data.Opt<int>(config["rewards"], "2", 25),
						Data.Opt<int>(config["rewards"], "3", 25)
					};
				}
				else
				{
					return new int[]{0, 0, 0};
				}
			}
		}

		public static List<object> decks
		{
			get 
			{
			    // The cast is to the concrete Dictionary type, so a section held as another
			    // IDictionary type is passed on as null.
			    return GSDataUtils.GetArray(config as Dictionary<string, object>, "decks", null);
			}
		}
	}
}
