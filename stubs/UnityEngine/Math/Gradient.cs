// Stand-in for Unity's Gradient (UnityEngine): colour and alpha keys evaluated at a clamped time; default white, opaque.
using System;

namespace UnityEngine
{
	[Serializable]
	public class Gradient
	{
		GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		public GradientMode mode;

		public GradientColorKey[] colorKeys {
			get { return (GradientColorKey[])m_ColorKeys.Clone(); }
			set { m_ColorKeys = (GradientColorKey[])value.Clone(); }
		}

		public GradientAlphaKey[] alphaKeys {
			get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
			set { m_AlphaKeys = (GradientAlphaKey[])value.Clone(); }
		}

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
		{
			this.colorKeys = colorKeys;
			this.alphaKeys = alphaKeys;
		}

		public Color Evaluate(float time)
		{
			time = Mathf.Clamp01(time);
			int n = m_ColorKeys.Length;
			float[] ct = new float[n];
			for (int i = 0; i < n; i++) ct[i] = m_ColorKeys[i].time;
			int m = m_AlphaKeys.Length;
			float[] at = new float[m];
			for (int i = 0; i < m; i++) at[i] = m_AlphaKeys[i].time;

			Color c = Color.white;
			int lo, hi;
			float f;
			if (Find(ct, time, out lo, out hi, out f)) c = Color.LerpUnclamped(m_ColorKeys[lo].color, m_ColorKeys[hi].color, f);
			float a = 1f;
			if (Find(at, time, out lo, out hi, out f)) a = Mathf.LerpUnclamped(m_AlphaKeys[lo].alpha, m_AlphaKeys[hi].alpha, f);
			return new Color(c.r, c.g, c.b, a);
		}

		// Keys around time (keys in time order): blend factor between them, or the next key in Fixed mode.
		bool Find(float[] times, float time, out int lo, out int hi, out float f)
		{
			lo = hi = 0;
			f = 0f;
			int n = times.Length;
			if (n == 0) return false;
			if (time <= times[0]) return true;
			if (time >= times[n - 1]) {
				lo = hi = n - 1;
				return true;
			}
			int k = 1;
			while (times[k] < time) k++;
			if (mode == GradientMode.Fixed) {
				lo = hi = k;
				return true;
			}
			lo = k - 1;
			hi = k;
			float dt = times[hi] - times[lo];
			f = dt > 0f ? (time - times[lo]) / dt : 0f;
			return true;
		}
	}
}
