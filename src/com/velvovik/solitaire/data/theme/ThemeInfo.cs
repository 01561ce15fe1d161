/*
 * Unity component holding a theme's art, colours and sounds, with lookups that pick a card's face
 * sprite, value sprite and colour from its suit and value. It also returns backgrounds and card
 * backs by index.
 */
using UnityEngine;
using System.Collections.Generic;

namespace com.velvovik.solitaire.data.theme
{
	public class ThemeInfo : MonoBehaviour {
		public ThemeSelectInfo 		themeSelectInfo;
		
		public bool backgroundAnchorTop = true;
		
		public Sprite[] 			background;
		public Sprite[] 			backgroundLandscape;
		
		public Sprite[] 			cardBack;
		
		public Sprite[] 			cardClub;
		public Sprite[] 			cardDiamond;
		public Sprite[] 			cardHeart;
		public Sprite[] 			cardSpade;
		public List<Sprite>			valueImages						= new List<Sprite>();
		public List<Sprite>			valueBlackImages				= new List<Sprite>();
		
		public Color				blackColor 						= Color.black;
		public Color				redColor 						= Color.red;
		
		public Sprite				pileSpace;
		public Sprite				refresh;
		public Sprite				noTurnsLeft;
		
		public AudioClip			music;
		
		public AudioClip			winSnd;
		public AudioClip			undoSnd;
		public AudioClip			loseSnd;
		
		public TextAsset[]			stickerData;
		public GameObject[]			animations;
		
		public Sprite getCardValue(Card card)
		{
			// Spades and clubs use valueBlackImages when that list has entries, and every other
			// case falls through to valueImages. Both lists are indexed directly by card.value, so
			// they need an entry for each value in use.
			switch( card.suit )
			{
				case SUITS.SPADES:
				case SUITS.CLUBS:
				if(valueBlackImages.Count > 0 )
				{
					return valueBlackImages[card.value];
				}
				break;
			}
			
			return valueImages[card.value];
		}
		
		public Color getCardColor(Card card)
		{
			switch( card.suit )
			{
				case SUITS.SPADES:
				case SUITS.CLUBS:
					// Spades and clubs are black, and any other suit value gets redColor.
					return blackColor;
				default:
					return redColor;
			}
		}
		
		public Sprite getCardBase(Card card)
		{
			// Each suit array needs at least five sprites: value 0 picks slot 4 and values 12, 11
			// and 10 pick slots 3, 2 and 1, while all other values share slot 0. For example, the
			// 11 of hearts gives cardHeart[2].
			if ( card.suit == SUITS.CLUBS )
			{
				if ( card.value == 0 )
					return cardClub[4];
				
				if ( card.value == 12 )
					return cardClub[3];
				
				if ( card.value == 11 )
					return cardClub[2];
				
				if ( card.value == 10 )
					return cardClub[1];
					
				return cardClub[0];
			}
			else if ( card.suit == SUITS.DIAMONDS )
			{
				if ( card.value == 0 )
					return cardDiamond[4];
				
				if ( card.value == 12 )
					return cardDiamond[3];
				
				if ( card.value == 11 )
					return cardDiamond[2];
				
				if ( card.value == 10 )
					return cardDiamond[1];
					
				return cardDiamond[0];
			}
			else if ( card.suit == SUITS.HEARTS )
			{
				if ( card.value == 0 )
					return cardHeart[4];
				
				if ( card.value == 12 )
					return cardHeart[3];
				
				if ( card.value == 11 )
					return cardHeart[2];
				
				if ( card.value == 10 )
					return cardHeart[1];
					
				return cardHeart[0];
			}
			else if ( card.suit == SUITS.SPADES )
			{
				if ( card.value == 0 )
					return cardSpade[4];
				
				if ( card.value == 12 )
					return cardSpade[3];
				
				if ( card.value == 11 )
					return cardSpade[2];
				
				if ( card.value == 10 )
					return cardSpade[1];
					
				return cardSpade[0];
			}
			
			// A suit that is none of the four falls back to the first spade sprite.
			return cardSpade[0];

		}
		
		public Sprite getCardBack(int index = 0)
		{
			// The index is not range-checked here, unlike in getBackgroundLandscape.
			return cardBack[index];
		}
		
		public Sprite getBackground(int index = 0)
		{
			return background[index];
		}
		
		public Sprite getBackgroundLandscape(int index = 0)
		{
			// Falls back to the first portrait background when there are no landscape sprites, and
			// to landscape slot 0 for an index out of range. For example, with two landscape
			// sprites, index 5 returns backgroundLandscape[0].
			if( backgroundLandscape.Length == 0 )
			{
				return background[0];
			}

			if( backgroundLandscape.Length > index )
			{
				return backgroundLandscape[index];
			}
			
			return backgroundLandscape[0];
		}
	}
}
