// Stand-in for Unity's legacy Animation (UnityEngine): clips by name, states advanced each frame by
// Time.deltaTime*speed under their wrap mode, clip events fired and field curves written (ClipPlayer).
// Fades are instant: CrossFade is Play. Queued states are clones "<name> - Queued Clone"; CompleteOthers waits
// until nothing else plays on the same layer. Stopping a layer drops its pending queue. The default clip plays
// automatically (playAutomatically) when the component is first live, or live again, unless something plays.
// Additive states do not write curves. Not Unity: AddClip/clip/playAutomatically are how the host builds it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode = WrapMode.Default;
		List<AnimationClip> clips = new List<AnimationClip>();
		List<string> clipNames = new List<string>();

		[NonSerialized] List<AnimationState> states;                                 // one per clip name
		[NonSerialized] List<AnimationState> clones = new List<AnimationState>();    // started queued copies
		[NonSerialized] List<Pending> pending = new List<Pending>();                 // queued, not started
		[NonSerialized] bool autoPlayed;
		[NonSerialized] int lastUpdateFrame = -1;

		struct Pending
		{
			public AnimationState state;
			public PlayMode mode;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			int i = clipNames.IndexOf(newName);
			if (i >= 0) {
				clips[i] = clip;
				if (states != null) states.RemoveAll(s => s.baseName == newName);
			} else {
				clips.Add(clip);
				clipNames.Add(newName);
			}
			if (states != null) states.Add(new AnimationState(this, clip, newName, false));
		}

		public AnimationClip GetClip(string name)
		{
			int i = clipNames.IndexOf(name);
			return i >= 0 ? clips[i] : null;
		}

		public AnimationState this[string name] {
			get {
				EnsureAutoPlay();
				return Find(name);
			}
		}

		public IEnumerator GetEnumerator()
		{
			EnsureStates();
			return states.ToArray().GetEnumerator();
		}

		public bool isPlaying {
			get {
				EnsureAutoPlay();
				foreach (AnimationState s in All()) if (s.enabled) return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			EnsureAutoPlay();
			foreach (AnimationState s in All()) if (s.enabled && s.baseName == name) return true;
			return false;
		}

		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

		// Does not rewind a state that is already playing (or whose time was set before).
		public bool Play(string animation, PlayMode mode)
		{
			EnsureAutoPlay();
			AnimationState s = Find(animation);
			if (s == null) {
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!\nPlease attach an animation clip with the name '" + animation + "' or call this function only for existing animations.");
				return false;
			}
			StopOthers(s, mode, true);
			s.enabled = true;
			s.weight = 1f;
			return true;
		}

		public void CrossFade(string animation) { Play(animation, PlayMode.StopSameLayer); }
		public void CrossFade(string animation, float fadeLength) { Play(animation, PlayMode.StopSameLayer); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }

		public AnimationState PlayQueued(string animation) { return PlayQueued(animation, QueueMode.CompleteOthers, PlayMode.StopSameLayer); }
		public AnimationState PlayQueued(string animation, QueueMode queue) { return PlayQueued(animation, queue, PlayMode.StopSameLayer); }

		public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode)
		{
			EnsureAutoPlay();
			AnimationState original = Find(animation);
			if (original == null) {
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return null;
			}
			AnimationState c = new AnimationState(this, original.clip, original.baseName, true);
			c.speed = original.speed;
			c.layer = original.layer;
			c.wrapMode = original.wrapMode;
			c.blendMode = original.blendMode;
			if (queue == QueueMode.PlayNow) {
				StopOthers(c, mode, true);
				Start(c);
			} else if (LayerBusy(c.layer)) {
				pending.Add(new Pending { state = c, mode = mode });
			} else {
				StopOthers(c, mode, false);
				Start(c);
			}
			return c;
		}

		public AnimationState CrossFadeQueued(string animation, float fadeLength) { return PlayQueued(animation, QueueMode.CompleteOthers, PlayMode.StopSameLayer); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue) { return PlayQueued(animation, queue, PlayMode.StopSameLayer); }

		// Stops and rewinds everything, queued copies included.
		public void Stop()
		{
			EnsureAutoPlay();
			foreach (AnimationState s in All()) StopState(s);
			pending.Clear();
		}

		public void Stop(string name)
		{
			EnsureAutoPlay();
			foreach (AnimationState s in All()) if (s.baseName == name) StopState(s);
			pending.RemoveAll(p => p.state.baseName == name);
		}

		internal override void EngineUpdate()
		{
			if (lastUpdateFrame >= 0 && Time.frameCount - lastUpdateFrame > 1) autoPlayed = false;   // enabled again
			lastUpdateFrame = Time.frameCount;
			EnsureAutoPlay();
			List<AnimationState> list = new List<AnimationState>();
			foreach (AnimationState s in All()) if (s.enabled) list.Add(s);
			foreach (AnimationState s in list.OrderBy(x => x.layer).ToArray()) {   // higher layers write last
				if (!s.enabled || destroyed) continue;
				Advance(s);
			}
			// Start what was waiting for its layer to finish.
			for (int i = 0; i < pending.Count; i++) {
				Pending p = pending[i];
				if (LayerBusy(p.state.layer)) continue;
				pending.RemoveAt(i--);
				StopOthers(p.state, p.mode, false);
				Start(p.state);
			}
		}

		void Advance(AnimationState s)
		{
			float len = s.length;
			float from = s.time;
			float to = from + Time.deltaTime * s.speed;
			WrapMode mode = s.Mode;
			bool fresh = s.fresh;
			s.fresh = false;
			bool looping = mode == WrapMode.Loop || mode == WrapMode.PingPong;
			ClipPlayer.FireEvents(s.clip, gameObject, from, mode == WrapMode.Once ? Mathf.Min(to, len) : to, looping, fresh);
			if (!s.enabled) return;   // an event stopped it
			if (s.time == from) s.time = to;   // an event may have set the time
			float t = s.time;
			if (mode == WrapMode.Once && (s.speed >= 0f ? t >= len : t <= 0f)) {
				Sample(s, s.speed >= 0f ? len : 0f);
				StopState(s);
				return;
			}
			if (mode == WrapMode.Loop) t = len > 0f ? Mathf.Repeat(t, len) : 0f;
			else if (mode == WrapMode.PingPong) t = len > 0f ? Mathf.PingPong(t, len) : 0f;
			else t = Mathf.Clamp(t, 0f, len);
			Sample(s, t);
		}

		void Sample(AnimationState s, float t)
		{
			if (s.weight <= 0f || s.blendMode == AnimationBlendMode.Additive) return;
			ClipPlayer.Sample(s.clip, gameObject, t);
		}

		void Start(AnimationState c)
		{
			c.time = 0f;
			c.weight = 1f;
			c.enabled = true;
			clones.Add(c);
		}

		void StopState(AnimationState s)
		{
			s.enabled = false;
			s.time = 0f;
			if (s.isClone) clones.Remove(s);
		}

		// Stops the other states of the layer (or all) and, when dropQueue, what was queued there.
		void StopOthers(AnimationState keep, PlayMode mode, bool dropQueue)
		{
			foreach (AnimationState s in All())
				if (s != keep && (mode == PlayMode.StopAll || s.layer == keep.layer)) StopState(s);
			if (dropQueue) pending.RemoveAll(p => mode == PlayMode.StopAll || p.state.layer == keep.layer);
		}

		bool LayerBusy(int layer)
		{
			foreach (AnimationState s in All()) if (s.enabled && s.layer == layer) return true;
			return false;
		}

		AnimationState[] All()
		{
			EnsureStates();
			AnimationState[] all = new AnimationState[states.Count + clones.Count];
			states.CopyTo(all);
			clones.CopyTo(all, states.Count);
			return all;
		}

		AnimationState Find(string name)
		{
			EnsureStates();
			foreach (AnimationState s in states) if (s.baseName == name) return s;
			return null;
		}

		string DefaultName()
		{
			int i = clips.IndexOf(clip);
			return i >= 0 ? clipNames[i] : clip.name;
		}

		void EnsureStates()
		{
			if (states != null) return;
			states = new List<AnimationState>();
			for (int i = 0; i < clips.Count; i++)
				if (clips[i] != null) states.Add(new AnimationState(this, clips[i], clipNames[i], false));
			if (clip != null && clips.IndexOf(clip) < 0) {
				clips.Add(clip);
				clipNames.Add(clip.name);
				states.Add(new AnimationState(this, clip, clip.name, false));
			}
		}

		void EnsureAutoPlay()
		{
			if (!live || go.isAsset) {
				autoPlayed = false;
				return;
			}
			if (autoPlayed) return;
			autoPlayed = true;
			if (!playAutomatically || clip == null) return;
			foreach (AnimationState s in All()) if (s.enabled) return;
			Play(DefaultName());
		}
	}
}
