namespace com.velvovik.solitaire {
	// Stored as an int in options.animationSpeed; 0, what a new player reads, must animate card moves.
	public enum ANIM_SPEED {
		NORMAL	= 0,
		FAST	= 1,
		OFF		= 2
	}
}
