using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

// The main menu's song (started by Init) and the mixer snapshots of its two views.
[Serializable]
public class MainMenuAudioManager : SubComponent {
	public AudioSource songSource;
	public float bpm = 120f;
	public AudioMixerSnapshot startScreenSnapshot;
	public AudioMixerSnapshot characterSelectSnapshot;

	public override void Init() {
		songSource.loop = true;
		songSource.Play();
	}

	public void StopSong(float fade) {
		master.StartCoroutine(FadeOutSong(fade));
	}

	IEnumerator FadeOutSong(float fade) {
		float startVolume = songSource.volume;
		for (float t = 0; t < fade; t += Time.deltaTime) {
			songSource.volume = startVolume * (1f - t / fade);
			yield return null;
		}
		songSource.Stop();
	}

	public void OnPause(bool pause) {
		if (pause) {
			songSource.Pause();
		} else {
			songSource.UnPause();
		}
	}

	public float GetBPM() {
		return bpm;
	}

	// Phase within a span of `beats` beats, 0..1; drops back at the end of each span
	public float GetBeat(float beats) {
		return songSource.time * bpm / 60f / beats % 1f;
	}
}
