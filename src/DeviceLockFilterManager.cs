/*
 * Serializable sub-component exposing a single DeviceLockFilter for hair sway.
 */
using UnityEngine;
using System;

[Serializable]
public class DeviceLockFilterManager : SubComponent
{
	public DeviceLockFilter hairSway;
}
