/*
 * Holds the player's daily challenge progress in the "dailyChallenge" entry of
 * SolitaireClient.instance.state, and repeats the config readers of DailyChallengeConfig. Each
 * setter writes one key and then calls save. No setter passes forceUpdate, so this class only ever
 * calls startUpdate. Getters fall back to fixed defaults when a key is absent, and the state entry
 * itself is created on first read.
 */
using System;
using System.Collections.Generic;

using QuameVio.PandaPop.GS2;

using gs.data;

using com.velvovik.soliatire;

namespace com.velvovik.solitaire.data.state
{
	public class DailyChallengeState
	{
		/// <summary>
		/// forceUpdate picks doUpdate instead of startUpdate; every call in this class uses the
		/// default false.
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

		public static IDictionary<string, object> dailyChallenge
		{
			get
			{
				IDictionary<string, object> _state = SolitaireClient.instance.state;

				// Creates an empty section the first time it is read. The value is null only if
				// the stored entry is not a dictionary, because the as cast then gives null.
				if(!_state.ContainsKey("dailyChallenge"))
				{
					_state["dailyChallenge"] = new Dictionary<string,object>();
					save();
				}

				return _state["dailyChallenge"] as IDictionary<string, object>;
			}
		}

		public static int consecutiveDaysPlayed
		{
			get
			{
				return Data.Opt<int>(dailyChallenge, "consecutiveDaysPlayed", 0);
			}
			set
			{
				Data.Set(dailyChallenge, "consecutiveDaysPlayed", value);
				save();
			}
		}

		public static string deck
		{
			get
			{
				// This fixed fallback string is returned until a deck has been stored.
				return Data.Opt<string>(dailyChallenge, "deck", 
					"4d5d7c2s6sTdQdAhQs2dAd8sTs2h8dJcQh2c3s9h5c9d4c" +
					"Ks7s6h3hJd7d9s5h5s8h8cJh4h6cKd3dThQcTcKc7hAcJs" +
					"3c9c6dAs4sKh"
				);
			}
			set
			{
				Data.Set(dailyChallenge, "deck", value);
				save();
			}
		}

		public static string type
		{
			get
			{
				return Data.Opt<string>(dailyChallenge, "type", "1card");
			}
			set
			{
				Data.Set(dailyChallenge, "type", value);
				save();
			}
		}

		public static int playedToday
		{
			get
			{
				return Data.Opt<int>(dailyChallenge, "playedToday", 0);
			}
			set
			{
				Data.Set(dailyChallenge, "playedToday", value);
				save();
			}
		}

		public static int starsToday
		{
			get
			{
				return Data.Opt<int>(dailyChallenge, "starsToday", 0);
			}
			set
			{
				Data.Set(dailyChallenge, "starsToday", value);
				save();
			}
		}

		public static DateTime lastPlayDate
		{
			get 
			{
				// The date is held as an integer made by DataUtils.ToEpochDays and is turned back
				// with FromEpochDays.
				int epochDays = Data.Opt<int>(dailyChallenge, "lastPlayDate", 0);

				// A stored value of 0 or less, including no value at all, reads as the current
				// local time, so a player who never played looks as if they played now.
				if(epochDays > 0) {
					return DataUtils.FromEpochDays(epochDays);
				}

				return System.DateTime.Now;
			}
			set
			{
				Data.Set(dailyChallenge, "lastPlayDate", DataUtils.ToEpochDays(value));
				save();
			}
		}

		/// <summary>
		/// From here on the members mirror DailyChallengeConfig and read configuration, not player
		/// state.
		/// </summary>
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
					return new int[]{0,0,0};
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
					return new int[]{0,0,0};
				}
			}
		}
	}
}
