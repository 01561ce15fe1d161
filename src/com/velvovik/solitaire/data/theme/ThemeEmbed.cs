/*
 * Unity component pairing a theme name with its ThemeInfo and ThemeSelectInfo.
 */
using UnityEngine;

namespace com.velvovik.solitaire.data.theme
{
	public class ThemeEmbed : MonoBehaviour {
		public string themeName;
		
		public ThemeInfo themeInfo;
		public ThemeSelectInfo selectInfo;
	}
}
