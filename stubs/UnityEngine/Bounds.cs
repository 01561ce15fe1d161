// Stand-in for Unity's UnityEngine.Bounds (engine not rebuilt): an axis-aligned box by centre and size.
namespace UnityEngine {
	public struct Bounds {
		public Vector3 center;
		public Vector3 size;

		// Touching boxes intersect, as in Unity.
		public bool Intersects( Bounds other ) {
			Vector3 min = center - size / 2f, max = center + size / 2f;
			Vector3 otherMin = other.center - other.size / 2f, otherMax = other.center + other.size / 2f;
			return min.x <= otherMax.x && max.x >= otherMin.x
				&& min.y <= otherMax.y && max.y >= otherMin.y
				&& min.z <= otherMax.z && max.z >= otherMin.z;
		}
	}
}
