// Stand-in for Unity's Quaternion (UnityEngine): rotations with Unity's conventions (left-handed, Euler order ZXY: Ry * Rx * Rz).
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Quaternion : IEquatable<Quaternion>
	{
		public const float kEpsilon = 0.000001f;

		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
		{
			return new Quaternion(
				lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
				lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
				lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
				lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
		}

		public static Vector3 operator *(Quaternion rotation, Vector3 point)
		{
			float x = rotation.x * 2f, y = rotation.y * 2f, z = rotation.z * 2f;
			float xx = rotation.x * x, yy = rotation.y * y, zz = rotation.z * z;
			float xy = rotation.x * y, xz = rotation.x * z, yz = rotation.y * z;
			float wx = rotation.w * x, wy = rotation.w * y, wz = rotation.w * z;
			return new Vector3(
				(1f - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z,
				(xy + wz) * point.x + (1f - (xx + zz)) * point.y + (yz - wx) * point.z,
				(xz - wy) * point.x + (yz + wx) * point.y + (1f - (xx + yy)) * point.z);
		}

		static bool IsEqualUsingDot(float dot) { return dot > 1f - kEpsilon; }

		public static bool operator ==(Quaternion lhs, Quaternion rhs) { return IsEqualUsingDot(Dot(lhs, rhs)); }
		public static bool operator !=(Quaternion lhs, Quaternion rhs) { return !(lhs == rhs); }

		public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

		public static float Angle(Quaternion a, Quaternion b)
		{
			float dot = Math.Min(Math.Abs(Dot(a, b)), 1f);
			return IsEqualUsingDot(dot) ? 0f : (float)Math.Acos(dot) * 2f * Mathf.Rad2Deg;
		}

		public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		public static Quaternion Normalize(Quaternion q)
		{
			float mag = (float)Math.Sqrt(Dot(q, q));
			if (mag < Mathf.Epsilon) return identity;
			return new Quaternion(q.x / mag, q.y / mag, q.z / mag, q.w / mag);
		}

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			float mag = axis.magnitude;
			if (mag < Vector3.kEpsilon) return identity;
			axis /= mag;
			float half = angle * Mathf.Deg2Rad * 0.5f;
			float s = (float)Math.Sin(half);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
		}

		public static Quaternion Euler(float x, float y, float z)
		{
			float hx = x * Mathf.Deg2Rad * 0.5f, hy = y * Mathf.Deg2Rad * 0.5f, hz = z * Mathf.Deg2Rad * 0.5f;
			Quaternion qx = new Quaternion((float)Math.Sin(hx), 0f, 0f, (float)Math.Cos(hx));
			Quaternion qy = new Quaternion(0f, (float)Math.Sin(hy), 0f, (float)Math.Cos(hy));
			Quaternion qz = new Quaternion(0f, 0f, (float)Math.Sin(hz), (float)Math.Cos(hz));
			return qy * qx * qz;
		}

		public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

		// Rotation matrix -> ZXY angles (x in -90..90 before wrapping), each made positive in [0, 360).
		public Vector3 eulerAngles {
			get {
				Quaternion q = this;
				float m01 = 2f * (q.x * q.y - q.w * q.z), m00 = 1f - 2f * (q.y * q.y + q.z * q.z);
				float m02 = 2f * (q.x * q.z + q.w * q.y), m22 = 1f - 2f * (q.x * q.x + q.y * q.y);
				float m10 = 2f * (q.x * q.y + q.w * q.z), m11 = 1f - 2f * (q.x * q.x + q.z * q.z);
				float m12 = 2f * (q.y * q.z - q.w * q.x);
				Vector3 v;
				if (m12 < 0.999999f) {
					if (m12 > -0.999999f) {
						v = new Vector3((float)Math.Asin(-m12), (float)Math.Atan2(m02, m22), (float)Math.Atan2(m10, m11));
					} else {
						v = new Vector3(Mathf.PI * 0.5f, (float)Math.Atan2(m01, m00), 0f);
					}
				} else {
					v = new Vector3(-Mathf.PI * 0.5f, (float)Math.Atan2(-m01, m00), 0f);
				}
				return new Vector3(MakePositive(v.x * Mathf.Rad2Deg), MakePositive(v.y * Mathf.Rad2Deg), MakePositive(v.z * Mathf.Rad2Deg));
			}
			set { this = Euler(value); }
		}

		static float MakePositive(float deg)
		{
			const float negativeFlip = -0.0001f;
			const float positiveFlip = 360f - 0.0001f;
			if (deg < negativeFlip) deg += 360f;
			else if (deg > positiveFlip) deg -= 360f;
			return deg;
		}

		// Rotation whose columns are the orthonormal basis (right, up, forward).
		static Quaternion FromBasis(Vector3 xa, Vector3 ya, Vector3 za)
		{
			float m00 = xa.x, m10 = xa.y, m20 = xa.z;
			float m01 = ya.x, m11 = ya.y, m21 = ya.z;
			float m02 = za.x, m12 = za.y, m22 = za.z;
			float trace = m00 + m11 + m22;
			Quaternion q;
			if (trace > 0f) {
				float s = (float)Math.Sqrt(trace + 1f);
				float f = 0.5f / s;
				q = new Quaternion((m21 - m12) * f, (m02 - m20) * f, (m10 - m01) * f, 0.5f * s);
			} else if (m00 >= m11 && m00 >= m22) {
				float s = (float)Math.Sqrt(m00 - m11 - m22 + 1f);
				float f = 0.5f / s;
				q = new Quaternion(0.5f * s, (m01 + m10) * f, (m02 + m20) * f, (m21 - m12) * f);
			} else if (m11 >= m22) {
				float s = (float)Math.Sqrt(m11 - m00 - m22 + 1f);
				float f = 0.5f / s;
				q = new Quaternion((m01 + m10) * f, 0.5f * s, (m12 + m21) * f, (m02 - m20) * f);
			} else {
				float s = (float)Math.Sqrt(m22 - m00 - m11 + 1f);
				float f = 0.5f / s;
				q = new Quaternion((m02 + m20) * f, (m12 + m21) * f, 0.5f * s, (m10 - m01) * f);
			}
			return Normalize(q);
		}

		public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }

		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			float mag = forward.magnitude;
			if (mag < Vector3.kEpsilon) {
				Debug.Log("Look rotation viewing vector is zero");
				return identity;
			}
			Vector3 zAxis = forward / mag;
			Vector3 xAxis = Vector3.Cross(upwards, zAxis);
			float xMag = xAxis.magnitude;
			if (xMag < Vector3.kEpsilon) return FromToRotation(Vector3.forward, zAxis);
			xAxis /= xMag;
			return FromBasis(xAxis, Vector3.Cross(zAxis, xAxis), zAxis);
		}

		public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
		{
			Vector3 from = fromDirection.normalized;
			Vector3 to = toDirection.normalized;
			float dot = Vector3.Dot(from, to);
			if (dot < -1f + Vector3.kEpsilon) {
				Vector3 axis = Vector3.Cross(Vector3.right, from);
				if (axis.sqrMagnitude < Vector3.kEpsilon) axis = Vector3.Cross(Vector3.up, from);
				return AngleAxis(180f, axis);
			}
			Vector3 c = Vector3.Cross(from, to);
			return Normalize(new Quaternion(c.x, c.y, c.z, 1f + dot));
		}

		public static Quaternion Lerp(Quaternion a, Quaternion b, float t) { return LerpUnclamped(a, b, Mathf.Clamp01(t)); }

		public static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t)
		{
			if (Dot(a, b) < 0f) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
			return Normalize(new Quaternion(a.x + t * (b.x - a.x), a.y + t * (b.y - a.y), a.z + t * (b.z - a.z), a.w + t * (b.w - a.w)));
		}

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) { return SlerpUnclamped(a, b, Mathf.Clamp01(t)); }

		public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
		{
			float dot = Dot(a, b);
			if (dot < 0f) {
				dot = -dot;
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
			}
			if (dot < 0.95f) {
				float angle = (float)Math.Acos(dot);
				float sinadiv = 1f / (float)Math.Sin(angle);
				float sinat = (float)Math.Sin(angle * t);
				float sinaomt = (float)Math.Sin(angle * (1f - t));
				return new Quaternion((a.x * sinaomt + b.x * sinat) * sinadiv, (a.y * sinaomt + b.y * sinat) * sinadiv,
					(a.z * sinaomt + b.z * sinat) * sinadiv, (a.w * sinaomt + b.w * sinat) * sinadiv);
			}
			return LerpUnclamped(a, b, t);
		}

		public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
		{
			float angle = Angle(from, to);
			if (angle == 0f) return to;
			return SlerpUnclamped(from, to, Mathf.Min(1f, maxDegreesDelta / angle));
		}

		public override bool Equals(object other) { return other is Quaternion && Equals((Quaternion)other); }
		/// <summary>
		/// Compares each component with float ==, so a quaternion with a NaN component is unequal
		/// even to itself here; Unity compares components with float.Equals, which treats NaN as
		/// equal to NaN.
		/// </summary>
		public bool Equals(Quaternion other) { return x == other.x && y == other.y && z == other.z && w == other.w; }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
		}
	}
}
