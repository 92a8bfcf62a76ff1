// Stand-in for Unity's Input (touches and keys), fed by the host through EngineLoop.SetTouch/ReleaseTouch/
// PressKey. A touch is Began on its first frame, Moved or Stationary while down, Ended on its release frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		class Finger
		{
			public int id;
			public Vector2 pos;
			public Vector2 lastPos;
			public bool begun;
			public bool released;
			public bool ended;
		}

		static readonly List<Finger> fingers = new List<Finger>();
		static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static Touch[] current = new Touch[0];

		public static Touch[] touches { get { return (Touch[])current.Clone(); } }

		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		internal static void SetTouch(int fingerId, Vector2 pos)
		{
			Finger f = fingers.Find(x => x.id == fingerId && !x.released);
			if (f == null) {
				f = new Finger { id = fingerId, pos = pos, lastPos = pos };
				fingers.Add(f);
			}
			f.pos = pos;
		}

		internal static void ReleaseTouch(int fingerId)
		{
			Finger f = fingers.Find(x => x.id == fingerId && !x.released);
			if (f != null) f.released = true;
		}

		internal static void PressKey(KeyCode key)
		{
			pressed.Add(key);
		}

		internal static void Advance()
		{
			fingers.RemoveAll(f => f.ended);
			List<Touch> list = new List<Touch>();
			HashSet<int> seen = new HashSet<int>();
			foreach (Finger f in fingers) {
				if (seen.Contains(f.id)) continue;    // a finger released and pressed again waits a frame
				seen.Add(f.id);
				TouchPhase phase;
				if (!f.begun) {
					phase = TouchPhase.Began;
					f.begun = true;
					f.lastPos = f.pos;
				} else if (f.released) {
					phase = TouchPhase.Ended;
					f.ended = true;
				} else {
					phase = f.pos == f.lastPos ? TouchPhase.Stationary : TouchPhase.Moved;
				}
				Touch t = new Touch();
				t.fingerId = f.id;
				t.position = f.pos;
				t.phase = phase;
				list.Add(t);
				f.lastPos = f.pos;
			}
			current = list.ToArray();
			keysDown.Clear();
			keysDown.UnionWith(pressed);
			pressed.Clear();
		}

		internal static void ResetInput()
		{
			fingers.Clear();
			pressed.Clear();
			keysDown.Clear();
			current = new Touch[0];
		}
	}

	/// <summary>
	/// Carries only fingerId, position and phase, while Unity's Touch also reports deltaPosition,
	/// deltaTime, tapCount and more.
	/// </summary>
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>
	/// Advance in this stub never reports Canceled, which Unity gives when the system cancels a
	/// touch.
	/// </summary>
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public enum KeyCode
	{
		Escape = 27
	}
}
