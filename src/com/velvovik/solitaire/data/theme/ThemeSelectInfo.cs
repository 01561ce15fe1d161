/*
 * Unity component holding the icons, cover and text colour that represent a theme before its full
 * bundle is loaded. Its uiTextColor defaults to white unless set in the inspector.
 */
using UnityEngine;

namespace com.velvovik.solitaire.data.theme
{
	public class ThemeSelectInfo : MonoBehaviour {
		
		public Sprite        	cover;
		public bool        		logo;
		public Sprite        	mainIcon;
		
		public Color        	uiTextColor							= Color.white;
		
		public Sprite[]			cardBackIcons;
		public Sprite[]			backgroundIcons;
		
		public Sprite        	lockedIcon;
		public Sprite        	challengeIcon;
		public Sprite        	animationIcon;
		public Sprite        	stickerIcon;
		public Sprite        	winIcon;
		public Sprite        	soundIcon;
		
	}
}
