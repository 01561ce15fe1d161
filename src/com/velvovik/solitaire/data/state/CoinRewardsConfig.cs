/*
 * Read-only static accessors for the coin amounts in the "coinRewards" section of the client
 * config. Every property looks up SolitaireClient.instance.config again on each access, so values
 * follow whatever config is current. Nothing here caches or writes values.
 */
using System.Collections.Generic;

using gs.data;

using com.velvovik.soliatire;

namespace com.velvovik.solitaire.data.state
{
	public class CoinRewardsConfig
	{
		public static IDictionary<string,object> coinRewards
		{
			get
			{
				return Data.Opt<IDictionary<string, object>>(SolitaireClient.instance.config, "coinRewards");
			}
		}

		public static int adReward
		{
			get
			{
				return Data.Opt<int>(coinRewards, "ad");
			}
		}

		public static int winCoinBonus
		{
			get
			{
				return Data.Opt<int>(coinRewards, "winCoinBonus");
			}
		}

		public static int facebookConnectBonus
		{
			get
			{
				// Only this property passes an explicit fallback, 300; the others pass none to
				// Data.Opt.
				return Data.Opt<int>(coinRewards, "facebookConnectBonus", 300);
			}
		}

		public static int facebookShare
		{
			get
			{
				return Data.Opt<int>(coinRewards, "facebookShare");
			}
		}

		public static int winReward
		{
			get
			{
				return Data.Opt<int>(coinRewards, "win");
			}
		}

		public static int vegasBase
		{
			get
			{
				return Data.Opt<int>(coinRewards, "vegasBase");
			}
		}

		public static int vegasReward
		{
			get
			{
				return Data.Opt<int>(coinRewards, "vegasReward");
			}
		}

		public static int vegasDivide
		{
			get
			{
				return Data.Opt<int>(coinRewards, "vegasDivide");
			}
		}

		public static int dailyBonusMultiplier
		{
			get
			{
				// The key read is "dailyBonus", not a key matching the property name.
				return Data.Opt<int>(coinRewards, "dailyBonus");
			}
		}

		public static int numDailyBonus
		{
			get
			{
				return Data.Opt<int>(coinRewards, "numDailyBonus");
			}
		}

		public static int themeWeight
		{
			get
			{
				return Data.Opt<int>(coinRewards, "themeWeight");
			}
		}

		public CoinRewardsConfig()
		{
		}
	}
}
