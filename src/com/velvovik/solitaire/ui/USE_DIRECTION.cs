namespace com.velvovik.solitaire.ui {
	// The order a pile builds in: foundations ascend, the tableau descends, the waste takes any card.
	public enum USE_DIRECTION {
		ASSENDING,
		DECENDING,
		NONE
	}
}
