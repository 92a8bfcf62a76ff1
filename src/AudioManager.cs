using UnityEngine;

// The game's audio façade over SimplyAudio: effects and loops panned by screen x, and the hub
// of the character's and hair's shared sounds (Game.audioManager.audioHub).
public class AudioManager : MonoBehaviour {
	public AudioHub audioHub = new AudioHub();

	// volume and pitch -1: the effect's own values
	public static SASource PlayEffect(SAEffect effect, float pan = 0, float volume = -1, float pitch = -1) {
		return SimplyAudio.Instance.PlayEffect(effect, Vector3.zero, pan, volume, pitch);
	}

	// Call every frame to keep the loop alive; pass back what it returned.
	public static SASource PlayLoop(SALoop loop, SASource current, float pan = 0, float volume = 1, float pitch = 1) {
		return SimplyAudio.Instance.PlayLoop(loop, current, Vector3.zero, pan, volume, pitch);
	}

	public static float GetPan(float screenX) {
		return Mathf.Clamp(screenX / Screen.width * 2f - 1f, -1f, 1f);
	}

	// Pitch multiplier for a note `note` chromatic steps up
	public static float GetMusicalPitch(int note) {
		return Mathf.Pow(2f, note / 12f);
	}
}
