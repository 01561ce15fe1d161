/*
 * Represents one playing card as a number from 0 to 51 and converts between that number, a suit
 * and rank pair, and two-character text such as "Ts". Setting baseValue splits it into suit (value
 * / 13) and rank (value % 13), while init goes the other way from characters. cardString and init
 * use the same rank and suit letters, so a card written by one can be rebuilt by the other, which
 * Deck and GameData rely on for stored decks.
 */
using UnityEngine;

namespace com.velvovik.solitaire.data {
	public class Card {

		/// <summary>
		/// Combined index equal to suit * 13 + rank, kept in step with _suit and _value by both the
		/// baseValue setter and init.
		/// </summary>
		private 	int				_baseValue;

		private		int				_suit;
		private		int				_value;

		public		int				baseValue {
			get { return _baseValue; }
			// Example: 27 gives suit 2 and rank 1 (a two). Every assignment also hides the card,
			// including the swaps made by Deck.shuffle.
			set { 
				_baseValue 	= value;
				_suit 		= value / 13;
				_value 		= value % 13;
				_visible 	= false;
			}
		}

		public		SUITS			suit {
			get { return (SUITS) _suit; }
		}

		public		int				value {
			get { return _value; }
		}

		private		bool			_visible;

		public		bool			visible {
			get { return _visible; }
			set { _visible = value; }
		}

	    public Card() {}

		public Card( int value )
		{
			baseValue = value;
		}

		public Card( char value, char suit )
		{
			init( value, suit );
		}

		public void init( char value, char suit )
		{
			// Characters other than the four lower-case suit letters leave _suit unchanged;
			// unknown rank characters likewise leave _value unchanged below.
			switch( suit )
			{
			case 'c':
				_suit = (int)SUITS.CLUBS;
				break;
			case 'd':
				_suit = (int)SUITS.DIAMONDS;
				break;
			case 'h':
				_suit = (int)SUITS.HEARTS;
				break;
			case 's':
				_suit = (int)SUITS.SPADES;
				break;
			}

			switch( value )
			{
			case 'A':
				_value = 0;
				break;
			case '2':
				_value = 1;
				break;
			case '3':
				_value = 2;
				break;
			case '4':
				_value = 3;
				break;
			case '5':
				_value = 4;
				break;
			case '6':
				_value = 5;
				break;
			case '7':
				_value = 6;
				break;
			case '8':
				_value = 7;
				break;
			case '9':
				_value = 8;
				break;
			case 'T':
				_value = 9;
				break;
			case 'J':
				_value = 10;
				break;
			case 'Q':
				_value = 11;
				break;
			case 'K':
				_value = 12;
				break;
			}

			// Recomputed from the parsed parts so baseValue agrees with them. Visibility is not
			// touched here, unlike in the baseValue setter. Example: 'Q','h' gives rank 11, so
			// baseValue = (int)SUITS.HEARTS * 13 + 11.
			_baseValue = _suit * 13 + _value;
		}

		public string valueString {
			get {
				switch( _value )
				{
				case 0:
					return "A";
				case 1:
					return "2";
				case 2:
					return "3";
				case 3:
					return "4";
				case 4:
					return "5";
				case 5:
					return "6";
				case 6:
					return "7";
				case 7:
					return "8";
				case 8:
					return "9";
				case 9:
					return "T";
				case 10:
					return "J";
				case 11:
					return "Q";
				case 12:
					return "K";
				}

				// Reached only when _value lies outside 0 to 12.
				return string.Empty;
			}
		}

		/// <summary>
		/// Produces the rank letter followed by the suit letter; for example rank 9 of spades
		/// becomes "Ts". This is the two-character unit that Deck.parseDeckString and
		/// GameData.loadGame read back.
		/// </summary>
		public string cardString() {

			string output = string.Empty;

			switch( value )
			{
			case 0:
				output = "A";
				break;
			case 1:
				output = "2";
				break;
			case 2:
				output = "3";
				break;
			case 3:
				output = "4";
				break;
			case 4:
				output = "5";
				break;
			case 5:
				output = "6";
				break;
			case 6:
				output = "7";
				break;
			case 7:
				output = "8";
				break;
			case 8:
				output = "9";
				break;
			case 9:
				output = "T";
				break;
			case 10:
				output = "J";
				break;
			case 11:
				output = "Q";
				break;
			case 12:
				output = "K";
				break;
			}

			switch( suit )
			{
			case SUITS.SPADES:
				output += "s";
				break;
			case SUITS.CLUBS:
				output += "c";
				break;
			case SUITS.HEARTS:
				output += "h";
				break;
			case SUITS.DIAMONDS:
				output += "d";
				break;
			}

			return output;
		}

		public string suitString()
		{
			switch( suit )
			{
			case SUITS.SPADES:
				return "spades";
			case SUITS.CLUBS:
				return "clubs";
			case SUITS.HEARTS:
				return "hearts";
			case SUITS.DIAMONDS:
				return "diamonds";
			}

			return string.Empty;
		}

		/// <summary>
		/// Spades and clubs are black, and any other suit value reports red.
		/// </summary>
		public SUIT_COLOR color
		{
			get {
				if( suit == SUITS.SPADES || suit == SUITS.CLUBS )
				{
					return SUIT_COLOR.BLACK;
				}
				else
				{
					return SUIT_COLOR.RED;
				}
			}
		}
	}
}
