using System.Collections.Generic;

namespace com.velvovik.solitaire.utils
{
	public class GameDictionary
	{
		private static GameDictionary _instance;

		public static GameDictionary instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new GameDictionary();
				}
				return _instance;
			}
		}

		private IDictionary<string, object> pairs = null;

		public void loadLanguage(IDictionary<string, object> pairs)
		{
			this.pairs = pairs;
			updateText();
		}

		// Many callers pass text rather than a key: a key the loaded language does not hold, an
		// empty key or plain text comes back unchanged.
		public string getKey(string key)
		{
			object text;
			if (key != null && pairs != null && pairs.TryGetValue(key, out text) && text != null)
			{
				return text.ToString();
			}
			return key;
		}

		public void updateText()
		{
			foreach (GameString gameString in GameString.all.ToArray())
			{
				if (gameString != null)
				{
					gameString.setText();
				}
			}
		}
	}
}
