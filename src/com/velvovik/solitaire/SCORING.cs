namespace com.velvovik.solitaire {
	// Stored as an int in options.scoringMode; 0, what a new player reads, is standard scoring.
	public enum SCORING {
		STANDARD	= 0,
		VEGAS		= 1
	}
}
