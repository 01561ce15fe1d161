// Stand-in for Unity's UnityEngine.Audio (engine not rebuilt): SoundManager imports the namespace and uses nothing from it; the mixer holds it.
namespace UnityEngine.Audio {
	public class AudioMixer : Object {
	}
}
