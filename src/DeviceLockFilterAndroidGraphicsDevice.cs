using System;
using UnityEngine;

/************************************
 * Desc:	A GPU list (e.g. "Adreno (TM) 2", "Tegra 3"). Passed when the running device's graphics device
 *			(SystemInfo.graphicsDeviceName) contains one of graphicsDevices, ignoring case.
 ***********************************/
[Serializable]
public class DeviceLockFilterAndroidGraphicsDevice
{
	public string[] graphicsDevices = new string[0];

	public bool Passed
	{
		get { return DeviceLockFilter.Matches(SystemInfo.graphicsDeviceName, graphicsDevices); }
	}
}
