/*
 * Checks the deck and card data alone, without the game: a shuffled deck's string reads back the
 * same and holds 52 different cards, and card letters give suit, rank value and colour.
 */
using System.Linq;
using com.velvovik.solitaire.data;
using Xunit;

namespace Solitaire.Tests {
	public class DeckTests {
		[Fact]
		public void DeckStringReadsBackTheSame() {
			var deck = new Deck();
			deck.createDeck();
			deck.shuffle();
			var text = deck.getDeckString();
			var read = new Deck();
			read.parseDeckString( text );
			Assert.Equal( text, read.getDeckString() );
			// Two characters per card: 52 × 2 = 104.
			Assert.Equal( 104, text.Length );
		}

		[Fact]
		public void ShuffledDeckHoldsFiftyTwoDistinctCards() {
			var deck = new Deck();
			deck.createDeck();
			deck.shuffle();
			Assert.Equal( 52, deck.getSize() );
			// baseValue tells the cards apart, 0 to 51 for the 52 cards.
			Assert.Equal( 52, deck.cards.Select( c => c.baseValue ).Distinct().Count() );
			Assert.All( deck.cards, c => Assert.InRange( c.baseValue, 0, 51 ) );
		}

		[Fact]
		public void CardLettersMapToSuitValueAndColor() {
			var ace = new Card( 'A', 'h' );
			Assert.Equal( SUITS.HEARTS, ace.suit );
			// Ranks count from 0 for the ace up to 12 for the king.
			Assert.Equal( 0, ace.value );
			Assert.Equal( SUIT_COLOR.RED, ace.color );
			Assert.Equal( "Ah", ace.cardString() );
			var king = new Card( 'K', 's' );
			Assert.Equal( SUITS.SPADES, king.suit );
			Assert.Equal( 12, king.value );
			Assert.Equal( SUIT_COLOR.BLACK, king.color );
		}
	}
}
