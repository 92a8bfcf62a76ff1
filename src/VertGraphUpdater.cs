using UnityEngine;

/************************************
 * Desc:	Debug vertex graph; switched on and off with the debug-menu button through the static active.
 ***********************************/
public class VertGraphUpdater : MonoBehaviour
{
	public static bool active = true;

	void Start()
	{
		if (!active)
		{
			gameObject.SetActive(false);
		}
	}
}
