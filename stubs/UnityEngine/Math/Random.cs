// Stand-in for Unity's Random (UnityEngine): static random numbers from one System.Random; InitState(seed) makes runs repeatable.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Rand = new System.Random();

		public static void InitState(int seed) { s_Rand = new System.Random(seed); }

		// [0, 1], both ends included as in Unity.
		public static float value { get { return s_Rand.Next(0, 0x1000001) / (float)0x1000000; } }

		// Both ends included; min > max is allowed.
		public static float Range(float min, float max)
		{
			float t = value;
			return min * t + (1f - t) * max;
		}

		// Max excluded; Range(a, a) is a; for min > max the result is in (max, min].
		public static int Range(int min, int max)
		{
			if (min < max) return min + (int)(NextUInt() % (uint)(max - min));
			if (min > max) return min - (int)(NextUInt() % (uint)(min - max));
			return min;
		}

		static uint NextUInt() { return (uint)s_Rand.NextInt64(0, 0x100000000L); }
	}
}
