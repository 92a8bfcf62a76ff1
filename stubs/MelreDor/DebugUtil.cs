// Stand-in for MelreDor.DebugUtil, the SDK's logging helper: writes to the Unity log.
using UnityEngine;

namespace MelreDor
{
	public static class DebugUtil
	{
		public static void Log(string message)
		{
			Debug.Log(message);
		}
	}
}
