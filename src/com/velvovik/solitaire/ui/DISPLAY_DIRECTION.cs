namespace com.velvovik.solitaire.ui {
	// How a pile fans its cards. HORIZON and HORIZONTAL are one direction under two names.
	// No pile is laid out DOWN, so UICard's checks for it stay false.
	public enum DISPLAY_DIRECTION {
		VERTICAL	= 0,
		HORIZONTAL	= 1,
		HORIZON		= HORIZONTAL,
		DOWN		= 2
	}
}
