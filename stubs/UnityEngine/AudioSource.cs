// Stand-in for Unity's UnityEngine.AudioSource (engine not rebuilt): plays its clip silently for the clip's length of simulated time.
namespace UnityEngine {
	public class AudioSource : Behaviour {
		double startedAt;
		bool playing;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }

		// A looping clip plays until Stop; the sound stops with its object.
		public bool isPlaying {
			get { return playing && clip && isActiveAndEnabled && ( loop || Time.realClock - startedAt < clip.length ); }
		}

		public void Play() {
			if( !isActiveAndEnabled ) {
				Debug.LogWarning( "Can not play a disabled audio source" );
				return;
			}
			playing = true;
			startedAt = Time.realClock;
		}

		public void Stop() {
			playing = false;
		}
	}
}
