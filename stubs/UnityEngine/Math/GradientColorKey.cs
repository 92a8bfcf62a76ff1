// Stand-in for Unity's GradientColorKey (UnityEngine): a colour at a time in [0, 1].
using System;

namespace UnityEngine
{
	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time) { color = col; this.time = time; }
	}
}
