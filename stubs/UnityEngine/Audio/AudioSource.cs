// Stand-in for Unity's AudioSource (UnityEngine): nothing is heard, but playback time is real: while playing
// it advances each frame by Time.deltaTime * |pitch|; at the clip's end a looping source wraps and any other
// stops with time back at 0. Play starts from 0 unless time was set since the last Play/Stop.
using System;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float pitch = 1f;
		public float panStereo;
		public int priority = 128;
		public float spatialBlend;
		public float dopplerLevel = 1f;
		public float spread;
		public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		float _volume = 1f;
		[NonSerialized] bool playing;
		[NonSerialized] bool paused;
		[NonSerialized] bool seeked;
		[NonSerialized] float _time;

		public float volume {
			get { return _volume; }
			set { _volume = Mathf.Clamp01(value); }
		}

		public float time {
			get { return _time; }
			set {
				_time = Mathf.Clamp(value, 0f, clip != null ? clip.length : 0f);
				seeked = true;
			}
		}

		public bool isPlaying { get { return playing && !paused; } }

		public void Play()
		{
			if (clip == null) return;
			if (!seeked) _time = 0f;
			seeked = false;
			playing = true;
			paused = false;
		}

		public void Stop()
		{
			playing = false;
			paused = false;
			seeked = false;
			_time = 0f;
		}

		public void Pause() { if (playing) paused = true; }

		public void UnPause() { paused = false; }

		internal override void EngineUpdate()
		{
			if (!playing || paused) return;
			if (clip == null) {
				Stop();
				return;
			}
			float len = clip.length;
			_time += Time.deltaTime * Mathf.Abs(pitch);
			if (_time < len) return;
			if (loop && len > 0f) _time = Mathf.Repeat(_time, len);
			else Stop();
		}
	}

	public enum AudioRolloffMode
	{
		Logarithmic = 0
	}
}
