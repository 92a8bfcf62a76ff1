/*
 * Spins every wheel transform about its own up axis at 150 degrees per second each frame, and can
 * snap each wheel onto its paired pivot's position.
 */
using UnityEngine;

public class AnimatedWheels : MonoBehaviour {

	public CarWheel[] wheels;
	float speed = 150f;

	void Update() {

		for (int i = 0; i < wheels.Length; i++) {

			wheels[i].wheel.Rotate(Vector3.up, speed * Time.deltaTime);
		}
	}

	public void SetWheelsToPivots() {

		for (int i = 0; i < wheels.Length; i++) {

			wheels[i].wheel.transform.position = wheels[i].pivot.position;
		}
	}

}

[System.Serializable]
public class CarWheel{

	public Transform pivot;
	public Transform wheel;
}
