using UnityEngine;

// On the Resources prefab TimeOfDays/<name>: one weather's tint of the background and sky; dark darkens the day.
public class WeatherDescriptor : MonoBehaviour {
	public Color tintColor = Color.white;
	public bool dark;
}
