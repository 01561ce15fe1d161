/*
 * Plain data holder for one achievement, with public fields and no logic; both platform ID lists
 * are untyped object lists.
 */
using System.Collections.Generic;


namespace com.velvovik.solitaire.data
{
	public class AchievementData
	{
		public string title;
		public string description;
		public int progress;
		public int minValue;
		public int maxValue;
		public int reward;
		public string key;
		public string gameType;
		public List<object> gamecenterIDs;
		public List<object> googleplayIDs;
	}
}
