// Stand-in for Unity's UnityEngine.Animator and Animation (engine not rebuilt): blank art holds no animation clips, so nothing moves.
namespace UnityEngine {
	public class Animator : Behaviour {
	}

	public class Animation : Behaviour {
		// Unity answers false when there is no clip to play.
		public bool Play() {
			return false;
		}
	}
}
