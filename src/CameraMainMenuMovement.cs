/*
 * SetTo* copies a pose and cancels any running glide. Goto* records the current pose and leaves it
 * to Update to blend toward the target each frame until glideDuration has passed.
 */
using UnityEngine;

// On the main-menu camera: puts it at the start-screen or character-select pose, at once (SetTo*)
// or gliding over glideDuration (Goto*, the menu's 1 s transition).
public class CameraMainMenuMovement : MonoBehaviour {
	public Transform startScreenPose;
	public Transform characterSelectPose;
	public float glideDuration = 1f;

	private Transform _targetPose;
	private Vector3 _fromPosition;
	private Quaternion _fromRotation;
	private float _glideTime;

	public void SetToStartScreen() {
		SnapTo(startScreenPose);
	}

	public void SetToCharacterSelect() {
		SnapTo(characterSelectPose);
	}

	public void GotoStartScreen() {
		GlideTo(startScreenPose);
	}

	public void GotoCharacterSelect() {
		GlideTo(characterSelectPose);
	}

	private void SnapTo(Transform pose) {
		_targetPose = null;
		transform.position = pose.position;
		transform.rotation = pose.rotation;
	}

	private void GlideTo(Transform pose) {
		_targetPose = pose;
		_fromPosition = transform.position;
		_fromRotation = transform.rotation;
		_glideTime = 0f;
	}

	void Update() {
		if (_targetPose == null) {
			return;
		}
		_glideTime += Time.deltaTime;
		// SmoothStep eases in and out and clamps its input, so t is exactly 1 once the time has
		// passed the duration; halfway through, t is 0.5. The target is read live, so a pose that
		// moves during the glide is still reached.
		float t = Mathf.SmoothStep(0f, 1f, _glideTime / glideDuration);
		transform.position = Vector3.Lerp(_fromPosition, _targetPose.position, t);
		transform.rotation = Quaternion.Slerp(_fromRotation, _targetPose.rotation, t);
		if (_glideTime >= glideDuration) {
			_targetPose = null;
		}
	}
}
