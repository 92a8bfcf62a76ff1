using UnityEngine;

/**
	One finger, kept by SimplyTouch from its press to its release (compared by reference).
	Position and PrevPosition are screen pixels, origin bottom-left. Used stays set for the touch's
	life: the delegate that claims it sets it, lower-priority delegates skip used touches.
*/
public class STTouch
{
	public STTouchState State { get; internal set; }
	public bool Used { get; set; }
	public Vector2 Position { get; private set; }
	public Vector2 PrevPosition { get; private set; }
	public int FramesDown { get; private set; }

	internal STTouch(Vector2 position)
	{
		State = STTouchState.Press;
		Position = position;
		PrevPosition = position;
		FramesDown = 1;
	}

	/// <summary>
	/// PrevPosition takes the old Position. FramesDown counts the first frame, which was 1 at
	/// Press.
	/// </summary>
	internal void Move(Vector2 position, STTouchState state)
	{
		State = state;
		PrevPosition = Position;
		Position = position;
		FramesDown++;
	}

	// The ray through the touch from camera (the main camera when none).
	public Ray ToRay(Camera camera = null)
	{
		if (camera == null)
		{
			camera = Camera.main;
		}
		return camera.ScreenPointToRay(Position);
	}

	// The world point under the touch on the plane z (along the main camera's ray).
	public Vector3 ScreenPositionAtZ(float z)
	{
		return ScreenPositionAtZ(Position, z);
	}

	public static Vector3 ScreenPositionAtZ(Vector3 screenPos, float z)
	{
		Ray ray = Camera.main.ScreenPointToRay(screenPos);
		// Solves origin.z + t × direction.z = z for t. Example: ray origin at z -10 with direction
		// z 1 and a plane at z 0 gives t = 10.
		return ray.GetPoint((z - ray.origin.z) / ray.direction.z);
	}
}
