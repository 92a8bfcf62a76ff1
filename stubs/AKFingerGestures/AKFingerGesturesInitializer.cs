// Stand-in for the FingerGestures plug-in's initializer component (carried by the Resources prefab
// "AndroidGestures/AK Finger Gestures Initializer"): each frame it reads Input.touches and raises
// AKFingerGestures' events. A two-finger swipe is the two fingers' midpoint moving at least MinSwipeDistance
// pixels between the frame both are down and the frame one of them lifts; its direction is the main axis of that
// move (screen y up). ParentalLock.Show adds a copy on each call: the touches of a frame are handled once, by
// whichever copy updates first, so the state is shared.
using System.Collections.Generic;
using UnityEngine;

namespace AKFingerGestures
{
	public class AKFingerGesturesInitializer : MonoBehaviour
	{
		const float MinSwipeDistance = 50f;

		static int _handledFrame = -1;
		static readonly Dictionary<int, float> _downTimes = new Dictionary<int, float>();
		static bool _swiping;
		static int _swipeFingerA, _swipeFingerB;
		static Vector2 _swipeStart;
		static float _swipeStartTime;

		void Update()
		{
			if (_handledFrame == Time.frameCount)
			{
				return;
			}
			_handledFrame = Time.frameCount;
			Touch[] touches = Input.touches;

			foreach (Touch t in touches)
			{
				if (t.phase == TouchPhase.Began)
				{
					_downTimes[t.fingerId] = Time.time;
					AKFingerGestures.Touches.Add(t.fingerId);
					AKFingerGestures.RaiseFingerDown(t.fingerId, t.position);
				}
			}

			if (!_swiping && AKFingerGestures.Touches.Count == 2)
			{
				_swiping = true;
				_swipeFingerA = AKFingerGestures.Touches[0];
				_swipeFingerB = AKFingerGestures.Touches[1];
				_swipeStart = Midpoint(touches);
				_swipeStartTime = Time.time;
			}

			bool swipeFingerLifted = false;
			foreach (Touch t in touches)
			{
				if ((t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) && (t.fingerId == _swipeFingerA || t.fingerId == _swipeFingerB))
				{
					swipeFingerLifted = true;
				}
			}
			if (_swiping && swipeFingerLifted)
			{
				_swiping = false;
				Vector2 move = Midpoint(touches) - _swipeStart;
				if (move.magnitude >= MinSwipeDistance)
				{
					AKFingerGestures.SwipeDirection dir = Mathf.Abs(move.x) >= Mathf.Abs(move.y)
						? (move.x > 0f ? AKFingerGestures.SwipeDirection.Right : AKFingerGestures.SwipeDirection.Left)
						: (move.y > 0f ? AKFingerGestures.SwipeDirection.Up : AKFingerGestures.SwipeDirection.Down);
					float duration = Mathf.Max(Time.time - _swipeStartTime, Time.deltaTime);
					AKFingerGestures.RaiseTwoFingerSwipe(_swipeStart, dir, move.magnitude / duration);
				}
			}

			foreach (Touch t in touches)
			{
				if ((t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) && AKFingerGestures.Touches.Remove(t.fingerId))
				{
					AKFingerGestures.RaiseFingerUp(t.fingerId, t.position, Time.time - _downTimes[t.fingerId]);
				}
			}
		}

		// The midpoint of the two swipe fingers' positions this frame.
		static Vector2 Midpoint(Touch[] touches)
		{
			Vector2 sum = Vector2.zero;
			foreach (Touch t in touches)
			{
				if (t.fingerId == _swipeFingerA || t.fingerId == _swipeFingerB)
				{
					sum += t.position;
				}
			}
			return sum * 0.5f;
		}
	}
}
