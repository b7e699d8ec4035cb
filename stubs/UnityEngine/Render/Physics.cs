// Stand-in for UnityEngine's physics: colliders hold their shape (an axis-aligned box); rays hit the active, enabled ones.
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
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position + new Vector3(center.x * s.x, center.y * s.y, center.z * s.z), new Vector3(size.x * s.x, size.y * s.y, size.z * s.z));
			}
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
	}

	public static class Physics
	{
		// The colliders a ray enters within the distance, nearest first (slab test against each box).
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask = -1)
		{
			var hits = new System.Collections.Generic.List<RaycastHit>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Bounds b = c.bounds;
				// Because near starts at 0, a ray that begins inside a box hits it at distance 0;
				// Unity's raycasts skip colliders the ray starts inside.
				float near = 0, far = maxDistance;
				Vector3 lo3 = b.center - b.size / 2, hi3 = b.center + b.size / 2;
				float[] os = { ray.origin.x, ray.origin.y, ray.origin.z }, ds = { ray.direction.x, ray.direction.y, ray.direction.z }, los = { lo3.x, lo3.y, lo3.z }, his = { hi3.x, hi3.y, hi3.z };
				for (int i = 0; i < 3 && near <= far; i++)
				{
					float o = os[i], d = ds[i], lo = los[i], hi = his[i];
					if (Mathf.Approximately(d, 0)) { if (o < lo || o > hi) near = far + 1; continue; }
					float t1 = (lo - o) / d, t2 = (hi - o) / d;
					near = Mathf.Max(near, Mathf.Min(t1, t2));
					far = Mathf.Min(far, Mathf.Max(t1, t2));
				}
				if (near <= far) hits.Add(new RaycastHit { point = ray.GetPoint(near), distance = near, collider = c });
			}
			// Unity's RaycastAll promises no order; here hits always come nearest first, so
			// Raycast takes the nearest.
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask = -1)
		{
			var hits = RaycastAll(ray, maxDistance, layerMask);
			hit = hits.Length > 0 ? hits[0] : default;
			return hits.Length > 0;
		}
	}
}
