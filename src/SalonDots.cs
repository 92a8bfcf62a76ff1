using UnityEngine;

// The salon GUI's row of station dots and the moving dot that follows the main camera along them.
// dots[i] belongs to stationManager.stations[i] (sorted by descending x). Dots start hidden.
public class SalonDots : MonoBehaviour {
	public Transform[] dots;
	public Transform movingDot;

	// 1: the moving dot keeps to the selected station's dot (the entry pan); 0: it follows the camera
	private float _cameraWeight = 1f;

	void Awake() {
		for (int i = 0; i < dots.Length; i++) {
			dots[i].gameObject.SetActive(false);
		}
		movingDot.gameObject.SetActive(false);
	}

	public void SetCameraWeight(float weight) {
		_cameraWeight = weight;
	}

	public void Show() {
		for (int i = 0; i < dots.Length; i++) {
			dots[i].gameObject.SetActive(true);
		}
	}

	public void ShowMovingDot() {
		movingDot.gameObject.SetActive(true);
	}

	void LateUpdate() {
		StationManager stationManager = Game.Instance.stationManager;
		int index = stationManager.station.arrayIndex;
		// Example: at station 2 with a relative drag position of 0.25, dotPosition is 1.75, which
		// places the dot 75% of the way from dots[1] to dots[2].
		float dotPosition = Mathf.Clamp(index - stationManager.stationDragging.GetRelativePosition(), 0f, dots.Length - 1);
		// Min keeps i + 1 in range at the last dot. This needs at least two dots.
		int i = Mathf.Min((int)dotPosition, dots.Length - 2);
		Vector3 follow = Vector3.Lerp(dots[i].position, dots[i + 1].position, dotPosition - i);
		movingDot.position = Vector3.Lerp(follow, dots[index].position, _cameraWeight);
	}
}
