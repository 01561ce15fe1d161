// Stand-in for LeanTween's LeanTweenType (tween library not rebuilt): the ease curves the game names.
public enum LeanTweenType {
	linear,
	easeInQuad,
	easeOutQuad,
	easeInCubic,
	easeInOutSine,
	easeOutBounce
}
