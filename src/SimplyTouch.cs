using System;
using System.Collections.Generic;
using UnityEngine;

// The library's namespace (StationManager has `using SimplyTouchAPI;`); its types are global.
namespace SimplyTouchAPI { }

/**
	The studio's touch library. In its Update it turns the engine's touches (Input.touches) into one
	STTouch per finger (Press on the first frame, Hold, Release on the last; dropped the frame after)
	and hands the shared list to each delegate, highest priority first (STTouchPriority), so a touch
	used by a station is skipped by the tools. It must update before the root's Update (masters'
	Tick): the scene creates it first (one per scene, so delegates go with their scene).
	A finger is only followed from its press: fingers down at ReleaseAll/Deactivate are ignored.
*/
public class SimplyTouch : SingleBehaviour<SimplyTouch>
{
	private class TouchDelegate
	{
		public Action<List<STTouch>> callback;
		public int priority;
	}

	private List<TouchDelegate> _delegates = new List<TouchDelegate>();
	private List<STTouch> _touches = new List<STTouch>();
	private Dictionary<int, STTouch> _fingers = new Dictionary<int, STTouch>();
	private bool _running = true;

	public bool IsRunning
	{
		get { return _running; }
	}

	public void AddTouchDelegate(Action<List<STTouch>> callback, int priority)
	{
		int index = 0;
		while (index < _delegates.Count && _delegates[index].priority >= priority)
		{
			index++;
		}
		TouchDelegate touchDelegate = new TouchDelegate();
		touchDelegate.callback = callback;
		touchDelegate.priority = priority;
		_delegates.Insert(index, touchDelegate);
	}

	public void RemoveTouchDelegate(Action<List<STTouch>> callback)
	{
		_delegates.RemoveAll(d => d.callback == callback);
	}

	// Ends every touch now (State Release); their fingers are ignored until lifted.
	public void ReleaseAll()
	{
		for (int i = 0; i < _touches.Count; i++)
		{
			_touches[i].State = STTouchState.Release;
		}
		_fingers.Clear();
	}

	public void Deactivate()
	{
		ReleaseAll();
		_running = false;
	}

	public void Reactivate()
	{
		_running = true;
	}

	// The first touch in that state (a used one too, when includeUsed), or null.
	public static STTouch FilterTouch(STTouchState state, bool includeUsed = false)
	{
		SimplyTouch simplyTouch = Instance;
		if (simplyTouch == null)
		{
			return null;
		}

		for (int i = 0; i < simplyTouch._touches.Count; i++)
		{
			STTouch touch = simplyTouch._touches[i];
			if (touch.State == state && (includeUsed || !touch.Used))
			{
				return touch;
			}
		}
		return null;
	}

	void Update()
	{
		if (!_running)
		{
			return;
		}

		_touches.RemoveAll(t => t.State == STTouchState.Release);

		Touch[] touches = Input.touches;
		for (int i = 0; i < touches.Length; i++)
		{
			Touch touch = touches[i];
			STTouch stTouch;
			if (touch.phase == TouchPhase.Began)
			{
				stTouch = new STTouch(touch.position);
				_fingers[touch.fingerId] = stTouch;
				_touches.Add(stTouch);
			}
			else if (_fingers.TryGetValue(touch.fingerId, out stTouch))
			{
				bool ended = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
				stTouch.Move(touch.position, ended ? STTouchState.Release : STTouchState.Hold);
				if (ended)
				{
					_fingers.Remove(touch.fingerId);
				}
			}
		}

		TouchDelegate[] delegates = _delegates.ToArray();
		for (int i = 0; i < delegates.Length; i++)
		{
			delegates[i].callback(_touches);
		}
	}
}
