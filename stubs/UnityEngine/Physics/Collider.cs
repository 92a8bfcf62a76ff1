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
			if (!Intersect(ray, out distance) || distance > maxDistance) return false;
			hitInfo.collider = this;
			hitInfo.distance = distance;
			return true;
		}

		internal bool IsLive()
		{
			return enabled && !(gameObject is null) && gameObject.activeInHierarchy;
		}

		internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

		// Nearest entry point along the (unit) ray direction, in world distance.
		internal virtual bool Intersect(Ray ray, out float distance)
		{
			distance = 0f;
			return false;
		}
	}
}
