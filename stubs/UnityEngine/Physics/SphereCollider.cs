// Stand-in for Unity's SphereCollider (UnityEngine): center in local space, radius scaled by the largest
// absolute component of the lossy scale (as Unity does).
namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		void World(out Vector3 c, out float r)
		{
			Vector3 s = transform.lossyScale;
			c = transform.TransformPoint(center);
			r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
		}

		internal override Bounds WorldBounds()
		{
			Vector3 c;
			float r;
			World(out c, out r);
			return new Bounds(c, Vector3.one * (2f * r));
		}

		internal override bool Intersect(Ray ray, out float distance)
		{
			distance = 0f;
			Vector3 c;
			float r;
			World(out c, out r);
			Vector3 oc = ray.origin - c;
			float b = Vector3.Dot(oc, ray.direction);
			float disc = b * b - (Vector3.Dot(oc, oc) - r * r);
			if (disc < 0f) return false;
			float t = -b - Mathf.Sqrt(disc);
			if (t < 0f) return false;
			distance = t;
			return true;
		}
	}
}
