/*
 * Gives the two card colours as an enum: BLACK is 0, RED is 1.
 */
namespace com.velvovik.solitaire.data {
	public enum SUIT_COLOR {
		BLACK,
		RED
	}
}
