// Stand-in for Unity's AnimationCurve (UnityEngine): keys sorted by time, Hermite evaluation, clamped outside the keys.
using System;

namespace UnityEngine
{
	[Serializable]
	public class AnimationCurve
	{
		Keyframe[] m_Keys;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public AnimationCurve() { m_Keys = new Keyframe[0]; }

		public Keyframe[] keys {
			get { return (Keyframe[])m_Keys.Clone(); }
			set {
				// Copy, then stable insertion sort by time.
				Keyframe[] sorted = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				for (int j = 1; j < sorted.Length; j++) {
					Keyframe k = sorted[j];
					int i = j;
					while (i > 0 && sorted[i - 1].time > k.time) {
						sorted[i] = sorted[i - 1];
						i--;
					}
					sorted[i] = k;
				}
				m_Keys = sorted;
			}
		}

		public int length { get { return m_Keys.Length; } }

		public float Evaluate(float time)
		{
			int n = m_Keys.Length;
			if (n == 0) return 0f;
			// Clamping is fixed here, while Unity's preWrapMode and postWrapMode, absent from this
			// stub, can also loop or ping-pong past the ends.
			if (time <= m_Keys[0].time) return m_Keys[0].value;
			if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
			int i = 1;
			while (m_Keys[i].time < time) i++;
			Keyframe lhs = m_Keys[i - 1];
			Keyframe rhs = m_Keys[i];
			float dx = rhs.time - lhs.time;
			float t = 0f, m1 = 0f, m2 = 0f;
			if (dx != 0f) {
				t = (time - lhs.time) / dx;
				m1 = lhs.outTangent * dx;
				m2 = rhs.inTangent * dx;
			}
			if (float.IsInfinity(m1) || float.IsInfinity(m2) || float.IsNaN(m1) || float.IsNaN(m2)) return lhs.value;
			float t2 = t * t;
			float t3 = t2 * t;
			float a = 2f * t3 - 3f * t2 + 1f;
			float b = t3 - 2f * t2 + t;
			float c = t3 - t2;
			float d = -2f * t3 + 3f * t2;
			return a * lhs.value + b * m1 + c * m2 + d * rhs.value;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
			float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}
	}
}
