// Stand-in for Unity's AnimationState (UnityEngine): the playing state of one clip in an Animation component.
// length is the clip's; normalizedTime is time/length (keeps growing for Loop and ClampForever).
using System;

namespace UnityEngine
{
	public sealed class AnimationState
	{
		internal readonly string baseName;       // the clip's name in the component (queued clones keep it)
		internal readonly bool isClone;
		internal bool fresh;                     // just started: events at the current time fire too
		bool _enabled;
		AnimationClip _clip;

		public float time;
		public float speed = 1f;
		public float weight;
		public int layer;
		public WrapMode wrapMode;
		public AnimationBlendMode blendMode = AnimationBlendMode.Blend;
		public string name;

		internal AnimationState(Animation owner, AnimationClip clip, string name, bool isClone)
		{
			_clip = clip;
			baseName = name;
			this.isClone = isClone;
			this.name = isClone ? name + " - Queued Clone" : name;
			wrapMode = clip.wrapMode != WrapMode.Default ? clip.wrapMode : owner.wrapMode;
		}

		public AnimationClip clip { get { return _clip; } }

		public float length { get { return _clip.length; } }

		public float normalizedTime {
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		public bool enabled {
			get { return _enabled; }
			set {
				if (value && !_enabled) fresh = true;
				_enabled = value;
			}
		}

		// Masks are not modelled: the whole object is animated.
		public void AddMixingTransform(Transform mix) { }

		internal WrapMode Mode { get { return wrapMode == WrapMode.Default ? WrapMode.Once : wrapMode; } }
	}

	public enum AnimationBlendMode
	{
		Blend = 0,
		Additive = 1
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	public enum QueueMode
	{
		CompleteOthers = 0,
		PlayNow = 2
	}
}
