/*
 * Drives a radio prop that changes music tracks on tap, slides a track indicator along a rail and
 * bobs to the beat. In the game scene it reads tracks and beat from the music manager, sets music
 * volume and pan from the camera's horizontal distance, and registers a touch handler. Without a
 * Game instance it uses the main menu audio manager with a fixed track and count instead. Update
 * first eases the indicator toward the current track's slot; once that curve finishes, it
 * alternates up and down beat animations each time the beat value wraps.
 */
using System.Collections.Generic;
using UnityEngine;

public class Radio : MonoBehaviour {
	/// <summary>
	/// A press on the radio followed by a release within this many seconds counts as a tap.
	/// </summary>
	private const float TapTime = 0.2f;
	/// <summary>
	/// 400 is 20 squared, so volume reaches zero 20 units away horizontally.
	/// </summary>
	private const float FallOffDistanceSq = 400.0f;

	public SAEffect radioOnSound;
	public SAEffect radioOffSound;
	public SAEffect radioTuningSound;

	[SerializeField] private Collider _touchCollider;
	[SerializeField] private Animation _animation;
	[SerializeField] private Renderer _trackIndicatorRenderer;
	private Material _trackIndicatorMaterial;
	public AnimationCurve trackIndicatorCurve;
	public AnimationCurve trackIndicatorBeatCurve;
	private float _trackAnimationDuration = 10.0f;
	private float _trackAnimationTime;
	private int _trackTargetIt = -1;
	private Vector3 _trackAnimationStartPosition;
	private Vector3 _trackAnimationEndPosition;
	private int _intensityID;
	private float _radioBeatOffset;
	private float _prevBeat;
	private Game _game;
	private MainMenuManager _mainMenuManager;
	private AnimationState _upBeatAnimation, _downBeatAnimation;
	private float _animationBpm;
	[SerializeField] private Collider _trackRailCollider;
	private Bounds _trackRailBounds;
	private MusicManager _musicManager;
	private float _tapDownTime;

	private void Start() {
		_game = Game.Instance;
		if (_game != null) {
			_musicManager = _game.musicManager;
			_musicManager.PlayCurrentTrack();
			SimplyTouch.Instance.AddTouchDelegate(OnTouch, STTouchPriority.lowestPriority);
		} else {
			_mainMenuManager = MainMenuManager.Instance;
		}

		// The indicator move lasts as long as the curve's last key, so the full curve plays.
		_trackAnimationDuration = trackIndicatorCurve.keys[trackIndicatorCurve.length - 1].time;

		// The bounds are read before the collider is disabled, because a disabled collider reports
		// empty bounds.
		_trackRailBounds = _trackRailCollider.bounds;
		_trackRailCollider.enabled = false;

		// Reading .material creates a per-renderer copy, which OnDestroy destroys.
		_trackIndicatorMaterial = _trackIndicatorRenderer.material;
		_intensityID = Shader.PropertyToID("_Intensity");

		_upBeatAnimation = _animation["upBeat"];
		_downBeatAnimation = _animation["downBeat"];
		// One upBeat clip per beat. A 0.5 s clip gives 120 BPM, so music at 90 BPM sets the speed
		// to 0.75.
		_animationBpm = 1.0f / _upBeatAnimation.length * 60.0f;
		
		float bpm = 0.0f;
		if (_game == null) {
			bpm = _mainMenuManager.audioManager.GetBPM();
		} else {
			bpm = _game.musicManager.GetBPM();
		}
		_upBeatAnimation.speed = bpm / _animationBpm;
		_downBeatAnimation.speed = _upBeatAnimation.speed;
	}

	private void Update() {
		
		if (_game != null && !_game.changingScene) {
			float camPosX = _game.cameraManager.mainCamera.transform.position.x;
			float radioPosX = transform.position.x;
			float distanceSq = (camPosX - radioPosX) * (camPosX - radioPosX);
			// Example: a camera 10 units away gives falloff 0.25, volume 0.75 × 0.35 ≈ 0.26 and
			// pan ±0.125. Pan is negative when the camera is left of the radio and is not clamped
			// past 20 units.
			float falloff = distanceSq / FallOffDistanceSq;
			float volume = Mathf.Clamp01(1.0f - falloff) * 0.35f;
			float pan = (camPosX < radioPosX ? -falloff : falloff) * 0.5f;
			_musicManager.CurrentSourceVolume = volume;
			_musicManager.CurrentSourcePan = pan;

			if (!_musicManager.IsMusicPlaying() && !_animation.IsPlaying("switch")) {
				_animation.Stop();
			}
		}

		int currentTrack, trackCount;
		bool silentTrack;
		float beat;
		if (_game != null) {
			currentTrack = _musicManager.GetCurrentTrack();
			trackCount = _musicManager.GetTrackCount();
			// The silent track is the index one past the last real track.
			silentTrack = currentTrack == trackCount;
			beat = _musicManager.GetBeat();
		} else {
			MainMenuAudioManager audio = _mainMenuManager.audioManager;
			currentTrack = 0;
			trackCount = 2;
			silentTrack = false;
			beat = audio.GetBeat(1f);
		}

		if (_trackTargetIt != currentTrack) {
			_trackTargetIt = currentTrack;
			_trackAnimationTime = 0.0f;
			_trackAnimationStartPosition = _trackIndicatorRenderer.transform.localPosition;
			_trackAnimationEndPosition = _trackAnimationStartPosition;
			// The target z is a share of the rail width by track index. With a rail 2 units wide,
			// track 1 of 4 ends at -0.5.
			_trackAnimationEndPosition.z = -_trackRailBounds.size.x * ((float) _trackTargetIt / trackCount);
		}

		// During the move, intensity eases toward 0.5 for silence or 2 otherwise. Resetting
		// _prevBeat to -1 makes the first beat after the move only get stored.
		if (_trackAnimationTime < _trackAnimationDuration) {
			_trackAnimationTime += Time.deltaTime;
			float trackIndicatorPos = trackIndicatorCurve.Evaluate(_trackAnimationTime);
			_trackIndicatorRenderer.transform.localPosition = Vector3.LerpUnclamped(_trackAnimationStartPosition, _trackAnimationEndPosition, trackIndicatorPos);
			float fromIntensity = _trackIndicatorMaterial.GetFloat(_intensityID);
			float intensity = Mathf.Lerp(fromIntensity, silentTrack ? 0.5f : 2.0f, trackIndicatorPos);
			_trackIndicatorMaterial.SetFloat(_intensityID, intensity);
			_prevBeat = -1;
		} else {
			if (!silentTrack) {
				if (_prevBeat == -1) {
					_radioBeatOffset = 0.0f;
					_prevBeat = beat;
				} else {
					// A falling beat value marks a new beat. The offset toggles between 0 and 1 to
					// alternate upBeat and downBeat, except while "switch" plays.
					if (beat < _prevBeat) {
						_radioBeatOffset = 1.0f - _radioBeatOffset;
						if (!_animation.IsPlaying("switch")) {
							_animation.CrossFade(_radioBeatOffset == 0.0f ? "upBeat" : "downBeat", 0.1f);
						}
					}
					_prevBeat = beat;
				}
			}
		}

	}

	private void OnDestroy() {
		if (SimplyTouch.Instance != null) {
			SimplyTouch.Instance.RemoveTouchDelegate(OnTouch);
		}
		// Frees the material copy made in Start.
		Destroy(_trackIndicatorMaterial);
		_trackIndicatorMaterial = null;
	}

	private bool IsTouchingRadio(STTouch touch) {
		RaycastHit hitInfo;
		// The radio counts as touched only if its own collider is the first thing hit within 100
		// units.
		return touch != null &&
		       Physics.Raycast(touch.ToRay(), out hitInfo, 100.0f) &&
		       hitInfo.collider == _touchCollider;
	}

	public void OnTouch(List<STTouch> touches) {
		// A release soon after a recorded press on the radio advances the track; outside that
		// window, a press on the radio records its time.
		if ((Time.time - _tapDownTime) < TapTime) {
			STTouch releaseTouch = SimplyTouch.FilterTouch(STTouchState.Release, true);
			if (IsTouchingRadio(releaseTouch)) {
				// The state is captured before NextTrack. Entering silence plays the off sound,
				// leaving silence plays the on sound, and anything else plays tuning.
				bool wasSilent = _musicManager.IsSilentTrack();

				_musicManager.NextTrack();
				_animation.Play("switch");
			
				if (_musicManager.IsSilentTrack()) {
					AudioManager.PlayEffect(radioOffSound, AudioManager.GetPan(releaseTouch.Position.x));

				} else if (wasSilent) {
					AudioManager.PlayEffect(radioOnSound, AudioManager.GetPan(releaseTouch.Position.x));
					
				} else {
					AudioManager.PlayEffect(radioTuningSound, AudioManager.GetPan(releaseTouch.Position.x));

				}

				// Restarts the beat cycle on upBeat at the new track's tempo, queued after the
				// switch animation.
				if (!_musicManager.IsSilentTrack()) {
					_radioBeatOffset = 0.0f;
					_upBeatAnimation.speed = _musicManager.GetBPM() / _animationBpm;
					_downBeatAnimation.speed = _upBeatAnimation.speed;
					_animation.CrossFadeQueued("upBeat", 0.1f);
				}

				releaseTouch.Used = true;
			}
		} else {
			STTouch pressTouch = SimplyTouch.FilterTouch(STTouchState.Press, true);
			if (IsTouchingRadio(pressTouch)) {
				_tapDownTime = Time.time;
			}
		}
	}
}
