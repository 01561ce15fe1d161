// Stand-in for Unity's UnityEngine.AudioClip (engine not rebuilt): a blank sound, a name and a length without samples.
namespace UnityEngine {
	public class AudioClip : Object {
		public float length { get; private set; }

		public static AudioClip Create( string name, int lengthSamples, int channels, int frequency, bool stream ) {
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.length = (float)lengthSamples / frequency;
			return clip;
		}
	}
}
