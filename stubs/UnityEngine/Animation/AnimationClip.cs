// Stand-in for Unity's AnimationClip (UnityEngine): a named asset with a length, a wrap mode, float curves on
// fields of script components (SetCurve) and events (AddEvent). Not Unity: length has a setter so the host can
// make a clip of a given length; curves and events stretch it to their last time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		float _length;
		public WrapMode wrapMode = WrapMode.Default;
		internal readonly List<ClipCurve> curves = new List<ClipCurve>();
		internal readonly List<AnimationEvent> clipEvents = new List<AnimationEvent>();

		public float length {
			get { return _length; }
			set { _length = value; }
		}

		// relativePath "" is the animated object itself, else a child path for Transform.Find; the named
		// float field (or property) of the `type` component there gets the curve's value every frame.
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			curves.RemoveAll(c => c.path == relativePath && c.type == type && c.property == propertyName);
			if (curve == null) return;
			curves.Add(new ClipCurve { path = relativePath ?? "", type = type, property = propertyName, curve = curve });
			if (curve.length > 0) _length = Mathf.Max(_length, curve.keys[curve.length - 1].time);
		}

		public void AddEvent(AnimationEvent evt)
		{
			clipEvents.Add(evt);
			clipEvents.Sort((a, b) => a.time.CompareTo(b.time));
			_length = Mathf.Max(_length, evt.time);
		}

		internal class ClipCurve
		{
			public string path;
			public Type type;
			public string property;
			public AnimationCurve curve;
		}
	}

	public class AnimationEvent
	{
		public float time;
		public string functionName = "";
		public float floatParameter;
		public int intParameter;
		public string stringParameter = "";
		public Object objectReferenceParameter;
	}
}
