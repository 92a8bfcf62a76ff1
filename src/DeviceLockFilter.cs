using System;
using UnityEngine;

/************************************
 * Desc:	A device list (e.g. the low-end devices). Passed when the running device's model
 *			(SystemInfo.deviceModel) contains one of deviceModels, ignoring case.
 ***********************************/
[Serializable]
public class DeviceLockFilter
{
	public string[] deviceModels = new string[0];

	public bool Passed
	{
		get { return Matches(SystemInfo.deviceModel, deviceModels); }
	}

	public static bool Matches(string name, string[] names)
	{
		for (int i = 0; i < names.Length; i++)
		{
			if (name != null && names[i].Length > 0 && name.IndexOf(names[i], StringComparison.OrdinalIgnoreCase) >= 0)
			{
				return true;
			}
		}
		return false;
	}
}
