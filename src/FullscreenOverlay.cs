/*
 * Draws a full-screen tinted texture whose alpha follows a fade value, which Update moves toward a
 * target at a set speed per second. When the target is reached, a one-shot callback runs. FadeIn
 * aims at 1 and can restart from 0; FadeOut aims at 0. The 1x1 texture is created on first draw,
 * refilled on each OnGUI and destroyed with the component.
 */
using System;
using UnityEngine;

// A full-screen colour drawn over everything in OnGUI: ParentalLock's dimming and the salon's and
// main menu's fades. It starts covering; the fade (0 clear .. 1 covering) scales Color's alpha.
public class FullscreenOverlay : MonoBehaviour {
	public Color Color = Color.black;
	public int GUIDepth;
	public float fadeInSpeed = 1f;
	public float fadeOutSpeed = 1f;

	/// <summary>
	/// Both values start at 1, so the screen stays covered until FadeOut is called.
	/// </summary>
	private float _fade = 1f;
	private float _targetFade = 1f;
	private float _speed;
	private Action _onDone;
	private Texture2D _texture;

	public void SetColor(Color color) {
		Color = color;
	}

	public void FadeIn(Action onDone, bool fromClear) {
		if (fromClear) {
			_fade = 0f;
		}
		StartFade(1f, fadeInSpeed, onDone);
	}

	public void FadeOut(Action onDone) {
		StartFade(0f, fadeOutSpeed, onDone);
	}

	public bool IsFadedIn() {
		// True for any partial cover, not only when fully covered.
		return _fade > 0f;
	}

	private void StartFade(float target, float speed, Action onDone) {
		_targetFade = target;
		_speed = speed;
		_onDone = onDone;
	}

	void Update() {
		// Example: with fadeOutSpeed 2, going from 1 to 0 takes 0.5 s.
		_fade = Mathf.MoveTowards(_fade, _targetFade, _speed * Time.deltaTime);
		if (_fade == _targetFade && _onDone != null) {
			Action onDone = _onDone;
			// Cleared before the call, so a callback that starts another fade keeps its new
			// callback.
			_onDone = null;
			onDone();
		}
	}

	void OnGUI() {
		if (_fade <= 0f) {
			return;
		}
		if (_texture == null) {
			_texture = new Texture2D(1, 1);
		}
		_texture.SetPixels32(new Color32[] { new Color(Color.r, Color.g, Color.b, Color.a * _fade) });
		_texture.Apply();
		GUI.depth = GUIDepth;
		GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), _texture);
	}

	void OnDestroy() {
		if (_texture != null) {
			Destroy(_texture);
		}
	}
}
