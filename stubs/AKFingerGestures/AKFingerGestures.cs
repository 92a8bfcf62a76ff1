// Stand-in for the AK FingerGestures plug-in (FingerGestures v2, renamed): static finger and two-finger-swipe
// events and the list of fingers down. They are raised from the engine's touches by AKFingerGesturesInitializer.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AKFingerGestures
{
	public class AKFingerGestures
	{
		[Flags]
		public enum SwipeDirection
		{
			Right = 1,
			Left = 2,
			Up = 4,
			Down = 8
		}

		public delegate void FingerDownEventHandler(int fingerIndex, Vector2 fingerPos);
		public delegate void FingerUpEventHandler(int fingerIndex, Vector2 fingerPos, float timeHeldDown);
		public delegate void SwipeEventHandler(Vector2 startPos, SwipeDirection direction, float velocity);

		public static event FingerDownEventHandler OnFingerDown;
		public static event FingerUpEventHandler OnFingerUp;
		public static event SwipeEventHandler OnTwoFingerSwipe;

		// The ids of the fingers now down.
		public static readonly List<int> Touches = new List<int>();

		internal static void RaiseFingerDown(int fingerIndex, Vector2 fingerPos)
		{
			if (OnFingerDown != null) OnFingerDown(fingerIndex, fingerPos);
		}

		internal static void RaiseFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
		{
			if (OnFingerUp != null) OnFingerUp(fingerIndex, fingerPos, timeHeldDown);
		}

		internal static void RaiseTwoFingerSwipe(Vector2 startPos, SwipeDirection direction, float velocity)
		{
			if (OnTwoFingerSwipe != null) OnTwoFingerSwipe(startPos, direction, velocity);
		}
	}
}
