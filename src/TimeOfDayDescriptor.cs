using UnityEngine;

// On the Resources prefab TimeOfDays/<name>: one time of day's sky mesh and background tint; dark marks the night.
public class TimeOfDayDescriptor : MonoBehaviour {
	public Mesh backgroundMesh;
	public Color tintColor = Color.white;
	public bool dark;
}
