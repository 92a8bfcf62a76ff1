// Stand-in for Unity's BoxCollider (UnityEngine): a box (center, size) in the object's local space, so the
// transform's position, rotation and scale apply.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override Bounds WorldBounds()
		{
			Matrix4x4 m = transform.localToWorldMatrix;
			Vector3 e = size * 0.5f;
			Bounds b = new Bounds(m.MultiplyPoint3x4(center), Vector3.zero);
			for (int i = 0; i < 8; i++) {
				Vector3 corner = center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
				b.Encapsulate(m.MultiplyPoint3x4(corner));
			}
			return b;
		}

		internal override bool Intersect(Ray ray, out float distance)
		{
			distance = 0f;
			Matrix4x4 w2l = transform.worldToLocalMatrix;
			// The same parameter t walks the local ray and the world ray (the map is affine).
			Vector3 o = w2l.MultiplyPoint3x4(ray.origin);
			Vector3 d = w2l.MultiplyVector(ray.direction);
			Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
			float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
			int axis = -1;
			for (int i = 0; i < 3; i++) {
				float oi = o[i], di = d[i], lo = Mathf.Min(min[i], max[i]), hi = Mathf.Max(min[i], max[i]);
				if (Mathf.Abs(di) < 1e-12f) {
					if (oi < lo || oi > hi) return false;
					continue;
				}
				float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > tNear) { tNear = t1; axis = i; }
				if (t2 < tFar) tFar = t2;
				if (tNear > tFar) return false;
			}
			if (axis < 0 || tNear < 0f) return false;
			distance = tNear;
			return true;
		}
	}
}
