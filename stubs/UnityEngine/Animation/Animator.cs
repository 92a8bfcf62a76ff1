// Stand-in for Unity's Animator (UnityEngine), reduced to one layer of named states, each playing one clip:
// Play(stateName) switches state (without rewinding the current one), time advances by Time.deltaTime,
// the clip's events fire and its field curves are written (ClipPlayer). A clip whose wrapMode is Loop loops;
// any other holds its last frame. Not Unity: the host registers states with AddState(name, clip); the first
// state added is the default one, entered on the first update if nothing was played; currentStateName.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		List<string> stateNames = new List<string>();
		List<AnimationClip> stateClips = new List<AnimationClip>();
		[NonSerialized] int current = -1;
		[NonSerialized] float time;
		[NonSerialized] bool fresh;
		[NonSerialized] bool begun;

		public void AddState(string name, AnimationClip clip)
		{
			stateNames.Add(name);
			stateClips.Add(clip);
		}

		public string currentStateName { get { return current >= 0 ? stateNames[current] : null; } }

		public void Play(string stateName)
		{
			int i = stateNames.IndexOf(stateName);
			if (i < 0) {
				Debug.LogWarning("Animator.Play: State could not be found");
				return;
			}
			begun = true;
			if (i == current) return;
			current = i;
			time = 0f;
			fresh = true;
		}

		internal override void EngineUpdate()
		{
			if (!begun) {
				begun = true;
				if (current < 0 && stateNames.Count > 0) {
					current = 0;
					time = 0f;
					fresh = true;
				}
			}
			if (current < 0) return;
			AnimationClip clip = stateClips[current];
			if (clip == null) return;
			bool looping = clip.wrapMode == WrapMode.Loop;
			float from = time, to = time + Time.deltaTime;
			bool wasFresh = fresh;
			fresh = false;
			time = to;
			int state = current;
			ClipPlayer.FireEvents(clip, gameObject, from, looping ? to : Mathf.Min(to, clip.length), looping, wasFresh);
			if (current != state || destroyed) return;   // an event switched state
			float len = clip.length;
			ClipPlayer.Sample(clip, gameObject, looping ? (len > 0f ? Mathf.Repeat(time, len) : 0f) : Mathf.Clamp(time, 0f, len));
		}
	}
}
