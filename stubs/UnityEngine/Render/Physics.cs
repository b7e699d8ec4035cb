// Stand-in for UnityEngine's physics: colliders hold their shape; the world has nothing to hit.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		public override Bounds bounds => new Bounds(transform.position + center, size);
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
	}

	public static class Physics
	{
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask = -1) => new RaycastHit[0];
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask = -1) { hit = default; return false; }
	}
}
