// Stand-in for Unity's UnityEngine.EventSystems.UIBehaviour (engine not rebuilt): the base of the UI components.
namespace UnityEngine.EventSystems {
	public class UIBehaviour : MonoBehaviour {
		public virtual bool IsActive() {
			return isActiveAndEnabled;
		}
	}
}
