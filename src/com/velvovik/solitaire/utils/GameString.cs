using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace com.velvovik.solitaire.utils
{
	// Sits beside a Text and shows the dictionary text of orignalText, its key.
	public class GameString : MonoBehaviour
	{
		// Every woken GameString, so GameDictionary.updateText reaches them all.
		internal static List<GameString> all = new List<GameString>();

		public string orignalText;

		void Awake()
		{
			// With no key set, the label's own text is the key.
			if (string.IsNullOrEmpty(orignalText))
			{
				orignalText = GetComponent<Text>().text;
			}
			all.Add(this);
		}

		void OnEnable()
		{
			setText();
		}

		void OnDestroy()
		{
			all.Remove(this);
		}

		public void setText()
		{
			GetComponent<Text>().text = GameDictionary.instance.getKey(orignalText);
		}
	}
}
