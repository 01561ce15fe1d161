using System;
using System.Collections.Generic;
using com.velvovik.soliatire;
using com.velvovik.solitaire.data;
using com.velvovik.solitaire.data.state;
using gs.data;
using QuameVio.PandaPop.GS2;

namespace com.velvovik.solitaire {
	/// <summary>
	/// Records the player's progress in AchievementState and turns it into achievements with
	/// levels, read from the config's "achievements" list. Each entry names the tracked value as
	/// its "key" (played, won, time, moves per game "type"; coins, coinsSpent, trophies, adverts
	/// overall), and its "levels" give the value to reach and the coins it pays. Callers add and
	/// take the coins themselves.
	/// </summary>
	public class AchievementManager {

		public const string GPS_LEADERBOARD_1CARD = "GPS_LEADERBOARD_1CARD_ID";
		public const string GPS_LEADERBOARD_3CARD = "GPS_LEADERBOARD_3CARD_ID";

		private static AchievementManager _instance;

		public static AchievementManager instance {
			get {
				if (_instance == null) {
					_instance = new AchievementManager ();
				}
				return _instance;
			}
		}

		private int _count = 0;

		private AchievementManager () {
		}

		/// <summary>
		/// How many achievements can be claimed now. The badges read it every frame, so it is only
		/// worked out again by checkAchievements.
		/// </summary>
		public int count {
			get {
				return _count;
			}
		}

		#region trackers
		public void playGame (string gameType) {
			AchievementState.played (gameType);
			checkAchievements ();
		}

		/// <summary>
		/// Time (seconds) and moves add up over the won games of each type.
		/// </summary>
		public void winGame (string gameType, int time, int moves) {
			AchievementState.won (gameType);
			AchievementState.time (gameType, AchievementState.getTime (gameType) + time);
			AchievementState.moves (gameType, AchievementState.getMoves (gameType) + moves);
			checkAchievements ();
		}

		public void coinsEarnt (int coins) {
			if (coins <= 0) {
				return;
			}
			AchievementState.coins += coins;
			checkAchievements ();
		}

		public void spendCoins (int coins) {
			if (coins <= 0) {
				return;
			}
			AchievementState.coinsSpent += coins;
			checkAchievements ();
		}

		public void gainTrophy (int trophies) {
			if (trophies <= 0) {
				return;
			}
			AchievementState.trophies += trophies;
			checkAchievements ();
		}

		public void viewAdvert () {
			AchievementState.adverts++;
			checkAchievements ();
		}
		#endregion

		/// <summary>
		/// One entry per achievement at its next unclaimed level; achievements whose levels are all
		/// claimed are left out.
		/// </summary>
		public List<AchievementData> getAchivements () {
			List<AchievementData> list = new List<AchievementData> ();
			List<object> config = achievementConfig;
			if (config == null) {
				return list;
			}
			for (int i = 0; i < config.Count; i++) {
				AchievementData data = new AchievementData ();
				if (setLevel (data, config [i] as IDictionary<string, object>)) {
					list.Add (data);
				}
			}
			return list;
		}

		/// <summary>
		/// Records the level the row shows as gained and moves the row on to the next level.
		/// Returns the level's coins, or 0 when the level is not reached or was already claimed.
		/// </summary>
		public int claimAchievement (AchievementData data) {
			IDictionary<string, object> achievement = findAchievement (data.key, data.gameType);
			AchievementData current = new AchievementData ();
			if (!setLevel (current, achievement) || current.maxValue != data.maxValue || current.progress < current.maxValue) {
				return 0;
			}
			int level = AchievementState.getAchievement (data.key, data.gameType);
			AchievementState.setAchievement (data.key, level + 1, data.gameType);
			// After the last level the row keeps showing it until the list is rebuilt.
			setLevel (data, achievement);
			checkAchievements ();
			return current.reward;
		}

		public void checkAchievements () {
			int claimable = 0;
			foreach (AchievementData data in getAchivements ()) {
				if (data.progress >= data.maxValue) {
					claimable++;
				}
			}
			_count = claimable;
		}

		private static List<object> achievementConfig {
			get {
				return GSDataUtils.GetArray (SolitaireClient.instance.config as Dictionary<string, object>, "achievements", null);
			}
		}

		private static IDictionary<string, object> findAchievement (string key, string type) {
			List<object> config = achievementConfig;
			if (config == null) {
				return null;
			}
			for (int i = 0; i < config.Count; i++) {
				IDictionary<string, object> achievement = config [i] as IDictionary<string, object>;
				if (Data.Opt<string> (achievement, "key", null) == key && Data.Opt<string> (achievement, "type", null) == type) {
					return achievement;
				}
			}
			return null;
		}

		/// <summary>
		/// Fills data with the achievement's next unclaimed level: its bounds run from the previous
		/// level's value to this one's. False when every level is claimed.
		/// </summary>
		private static bool setLevel (AchievementData data, IDictionary<string, object> achievement) {
			if (achievement == null) {
				return false;
			}
			string key = Data.Opt<string> (achievement, "key", null);
			string type = Data.Opt<string> (achievement, "type", null);
			List<object> levels = GSDataUtils.GetArray (achievement as Dictionary<string, object>, "levels", null);
			int level = AchievementState.getAchievement (key, type);
			if (levels == null || level >= levels.Count) {
				return false;
			}
			data.key = key;
			data.gameType = type;
			data.title = Data.Opt<string> (achievement, "title", key);
			data.description = Data.Opt<string> (achievement, "description", string.Empty);
			data.minValue = (level == 0) ? 0 : Data.Opt<int> (levels [level - 1], "value", 0);
			data.maxValue = Data.Opt<int> (levels [level], "value", 0);
			data.reward = Data.Opt<int> (levels [level], "reward", 0);
			// The row shows this level only, so progress past it reads as complete.
			data.progress = Math.Min (progress (key, type), data.maxValue);
			data.gamecenterIDs = GSDataUtils.GetArray (achievement as Dictionary<string, object>, "gamecenterIDs", new List<object> ());
			data.googleplayIDs = GSDataUtils.GetArray (achievement as Dictionary<string, object>, "googleplayIDs", new List<object> ());
			return true;
		}

		private static int progress (string key, string type) {
			switch (key) {
			case "played":		return AchievementState.getPlayed (type);
			case "won":			return AchievementState.getWon (type);
			case "time":		return AchievementState.getTime (type);
			case "moves":		return AchievementState.getMoves (type);
			case "coins":		return AchievementState.coins;
			case "coinsSpent":	return AchievementState.coinsSpent;
			case "trophies":	return AchievementState.trophies;
			case "adverts":		return AchievementState.adverts;
			}
			return 0;
		}
	}
}
