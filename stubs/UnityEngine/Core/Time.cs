// Stand-in for Unity's Time, advanced by EngineLoop.Frame (1/30 s per frame, scaled by timeScale).
// Inside FixedUpdate, time and deltaTime give fixedTime and fixedDeltaTime as in Unity.
using System;

namespace UnityEngine
{
	public static class Time
	{
		internal static double timeD;
		internal static double fixedTimeD;
		internal static double realtimeD;
		internal static bool inFixedStep;
		static float delta;
		static float fixedDelta = 0.02f;
		static float scale = 1f;
		static int frames;

		public static float time { get { return inFixedStep ? (float)fixedTimeD : (float)timeD; } }
		public static float deltaTime { get { return inFixedStep ? fixedDelta : delta; } }
		/// <summary>
		/// This is the last scaled delta with no smoothing, while Unity averages recent frames.
		/// </summary>
		public static float smoothDeltaTime { get { return delta; } }
		public static int frameCount { get { return frames; } }
		/// <summary>
		/// Grows only by the deltas fed to Advance, not by wall-clock time as in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)realtimeD; } }

		public static float fixedDeltaTime {
			get { return fixedDelta; }
			set { fixedDelta = Math.Max(value, 0.0001f); }
		}

		public static float timeScale {
			get { return scale; }
			set { scale = Math.Max(value, 0f); }
		}

		internal static void Advance(float unscaledDelta)
		{
			frames++;
			delta = unscaledDelta * scale;
			timeD += delta;
			realtimeD += unscaledDelta;
		}

		internal static void ResetTime()
		{
			timeD = fixedTimeD = realtimeD = 0;
			inFixedStep = false;
			delta = 0f;
			fixedDelta = 0.02f;
			scale = 1f;
			frames = 0;
		}
	}
}
