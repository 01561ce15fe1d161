/*
 * Holds an ordered list of cards whose index 0 is the top: dealCard and insertAtTop work there,
 * and addCard appends at the bottom. A deck is either built fresh with createDeck and then
 * shuffle, or restored from the two-character text that getDeckString writes and parseDeckString
 * reads.
 */
using UnityEngine;
using System.Collections.Generic;

namespace com.velvovik.solitaire.data {
	public class Deck {

		public List<Card>			cards = new List<Card>();

		public void clear() {
			cards.Clear();
		}

		public void createDeck() {
			// Appends cards 0 to 51 without clearing, so call clear first to end up with exactly
			// 52.
			for( var i = 0; i < 52; i ++ )
			{
				cards.Add( new Card( i ) );
			}
		}

		public void shuffle() {
			// Fisher–Yates pass: Random.Range with int arguments excludes its maximum, so i + 1
			// lets position i keep its own card. Values are swapped rather than objects, which
			// also hides both cards through the baseValue setter.
			for( var i = cards.Count-1; i > 0; i -- )
			{
				var random = Random.Range( 0, i + 1 );
				var curValue = cards[i].baseValue;
				cards[i].baseValue = cards[random].baseValue;
				cards[random].baseValue = curValue;
			}
		}

		public Card dealCard() {
			if( cards.Count == 0 )
			{
				// An empty deck yields null rather than throwing.
				return null;
			}

			var output = cards[0];
			cards.RemoveAt( 0 );
			return output;
		}

		public void addCard( Card card ) {
			cards.Add (card);
		}

		public void insertAtTop( Card card ) {
			cards.Insert( 0, card );
		}

		public int getSize() {
			return cards.Count;
		}

		public bool isEmpty {
			get {
				if( cards.Count == 0 )
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		public string getDeckString() {

			var output = string.Empty;

			for( int i = 0; i < cards.Count; i ++ )
			{
				output += cards[i].cardString();
			}

			return output;
		}

		public void parseDeckString( string deck ) {
			cards.Clear();
			var deckChars = deck.ToCharArray();
			// Reads two characters per card, so the string must have even length.
			for( int i = 0; i < deckChars.Length; i += 2 )
			{
				var valueChar = deckChars[i];
				var suitChar = deckChars[i+1];

				cards.Add (new Card (valueChar, suitChar));
			}
		}
	}

}
