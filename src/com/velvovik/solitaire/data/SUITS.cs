namespace com.velvovik.solitaire.data {
	// The numbers match Card.init's letter map: s, c, h, d.
	public enum SUITS {
		SPADES		= 0,
		CLUBS		= 1,
		HEARTS		= 2,
		DIAMONDS	= 3
	}
}
