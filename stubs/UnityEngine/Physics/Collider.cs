// Stand-in for Unity's Collider (UnityEngine): enabled, isTrigger, bounds (world AABB, empty when disabled or
// inactive) and Raycast against this one collider (layers ignored; a ray starting inside does not hit).
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public Bounds bounds {
			get {
				if (!IsLive()) return new Bounds();
				return WorldBounds();
			}
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			if (!IsLive()) return false;
			float distance;
			Vector3 normal;
			if (!Intersect(ray, out distance, out normal) || distance > maxDistance) return false;
			hitInfo.collider = this;
			hitInfo.distance = distance;
			hitInfo.point = ray.GetPoint(distance);
			hitInfo.normal = normal;
			return true;
		}

		internal bool IsLive()
		{
			return enabled && !(gameObject is null) && gameObject.activeInHierarchy;
		}

		internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

		// Nearest entry point along the (unit) ray direction, in world distance.
		internal virtual bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			return false;
		}
	}
}
