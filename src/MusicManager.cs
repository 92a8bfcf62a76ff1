using System;
using UnityEngine;

// The salon's music, switched by the Radio: tracks played one at a time on one AudioSource;
// the slot after the last track (current == count) is silence.
public class MusicManager : MonoBehaviour {
	[Serializable]
	public class Track {
		public AudioClip clip;
		public float bpm = 120f;
	}

	public Track[] tracks;
	public int currentTrack;

	private AudioSource _source;

	public float CurrentSourceVolume {
		get { return _source.volume; }
		set { _source.volume = value; }
	}

	public float CurrentSourcePan {
		get { return _source.panStereo; }
		set { _source.panStereo = value; }
	}

	private void Awake() {
		_source = gameObject.AddComponent<AudioSource>();
		_source.loop = true;
	}

	public void PlayCurrentTrack() {
		if (IsSilentTrack()) {
			_source.Stop();
		} else {
			_source.clip = tracks[currentTrack].clip;
			_source.Play();
		}
	}

	public void NextTrack() {
		currentTrack = (currentTrack + 1) % (tracks.Length + 1);
		PlayCurrentTrack();
	}

	public int GetCurrentTrack() {
		return currentTrack;
	}

	public int GetTrackCount() {
		return tracks.Length;
	}

	public bool IsSilentTrack() {
		return currentTrack == tracks.Length;
	}

	public bool IsMusicPlaying() {
		return !IsSilentTrack() && _source.isPlaying;
	}

	public float GetBPM() {
		return IsSilentTrack() ? 0f : tracks[currentTrack].bpm;
	}

	// Phase within the current beat, 0..1; drops back at each beat
	public float GetBeat() {
		return IsSilentTrack() ? 0f : _source.time * GetBPM() / 60f % 1f;
	}
}
