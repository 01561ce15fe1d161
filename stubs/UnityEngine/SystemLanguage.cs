// Stand-in for Unity's UnityEngine.SystemLanguage (engine not rebuilt): the device languages the game tells apart.
namespace UnityEngine {
	public enum SystemLanguage {
		Arabic,
		Chinese,
		ChineseSimplified,
		ChineseTraditional,
		Danish,
		Dutch,
		English,
		Finnish,
		French,
		German,
		Greek,
		Hebrew,
		Indonesian,
		Italian,
		Japanese,
		Korean,
		Norwegian,
		Polish,
		Portuguese,
		Russian,
		Spanish,
		Swedish,
		Turkish
	}
}
