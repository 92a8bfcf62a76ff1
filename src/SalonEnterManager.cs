/*
 * Plays the camera intro when entering the salon. LateSetup takes the camera's current local pose
 * as the end pose and starts one inter-station distance to the right with a small random yaw. Tick
 * then blends between the two poses through a shared curve for four seconds. Along the way it
 * fades the overlay and reveals the GUI, the character (hidden in Setup) and the stations at fixed
 * times.
 */
using UnityEngine;

public class SalonEnterManager : SubComponent {
	private CharacterManager _characterManager;
	private StationManager _stationManager;
	private CameraManager _cameraManager;

	private bool _animatingEnter;
	private float _introAnimationTime;
	private float _introDuration = 4.0f;
	private AnimationCurve _introCameraAnimation;
	private Vector3 _cameraEndPosition;
	private Vector3 _cameraStartPosition;
	private Quaternion _cameraStartRotation;
	private Quaternion _cameraEndRotation;
	/// <summary>
	/// Trigger order in seconds: fade 0.05, back button 0.1, moving dot 0.15, dots 0.25, character
	/// 1.0, stations 1.5, end 4.0.
	/// </summary>
	private float _cameraFadeOutTime = 0.05f;
	private float _showBackButtonTime = 0.1f;
	private float _showMovingDotTime = 0.15f;
	private float _showDotsTime = 0.25f;
	private float _characterEnterTime = 1.0f;
	private float _enableStationsTime = 1.5f;

	public override void Setup() {
		Game game = Game.Instance;
		_characterManager = game.characterManager;
		_stationManager = game.stationManager;
		_cameraManager = game.cameraManager;
		_introCameraAnimation = game.curveManager.enterSalonCameraPan;

		_characterManager.characterInstance.HideCharacter();
	}

	public override void LateSetup() {
		PlayEnter();
	}

	public override void Tick() {
		if (_animatingEnter) {
			Transform camTransform = _cameraManager.mainCamera.transform;
			float t = Time.time - _introAnimationTime;
			// The curve is sampled at elapsed seconds, and the unclamped lerps let any overshoot
			// in the curve carry past the end pose.
			float p = _introCameraAnimation.Evaluate(t);
			camTransform.localPosition = Vector3.LerpUnclamped(_cameraStartPosition,
			                                                   _cameraEndPosition,
			                                                   p);
			camTransform.localRotation = Quaternion.LerpUnclamped(_cameraStartRotation,
			                                                      _cameraEndRotation,
			                                                      p);
			if (t > _cameraFadeOutTime) {
				Game.Instance.guiManager.overlay.FadeOut(null);
				// Setting the time to infinity keeps t > time false afterwards, so each trigger
				// fires once per instance; a later PlayEnter would not fire it again.
				_cameraFadeOutTime = float.PositiveInfinity;
			}
			if (t > _showMovingDotTime) {
				Game.Instance.guiManager.ShowMovingDot();
				_showMovingDotTime = float.PositiveInfinity;
			}
			// The dots' camera weight falls from 1 to 0 as the pan progresses.
			Game.Instance.guiManager.dots.SetCameraWeight(1.0f - p);

			if (t > _showDotsTime) {
				Game.Instance.guiManager.ShowDots();
				_showDotsTime = float.PositiveInfinity;
			}
			if (t > _showBackButtonTime) {
				Game.Instance.guiManager.ShowBackButton();
				_showBackButtonTime = float.PositiveInfinity;
			}
			if (t > _characterEnterTime) {
				_characterManager.characterInstance.ShowCharacter();
				_characterEnterTime = float.PositiveInfinity;
			}
			if (t > _enableStationsTime) {
				_stationManager.EnterSalon();
				_enableStationsTime = float.PositiveInfinity;
			}
			if (t > _introDuration) {
				_animatingEnter = false;
			}
		}
	}

	private void PlayEnter() {
		_animatingEnter = true;
		_introAnimationTime = Time.time;
		_cameraEndPosition = _cameraManager.mainCamera.transform.localPosition;
		_cameraEndRotation = _cameraManager.mainCamera.transform.localRotation;

		_cameraStartPosition = _cameraEndPosition;
		float sign = 1;
		_cameraStartPosition.x += sign * _stationManager.stationDragging.interStationDistance;
		// The start yaw differs from the end by between -5 and -1 degrees about the up axis.
		_cameraStartRotation = _cameraEndRotation * Quaternion.AngleAxis(Random.Range(-5.0f, -1.0f),
		                                                                 Vector3.up);
	}
}
