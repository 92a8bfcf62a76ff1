// Stand-in for Unity's SystemInfo: plain fixed values of one machine.
using System;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceModel { get { return "Stand-in Tablet"; } }
		public static string deviceUniqueIdentifier { get { return "00000000000000000000000000000001"; } }
		public static string operatingSystem { get { return "Android OS 7.0 / API-24"; } }
		public static int systemMemorySize { get { return 2048; } }
		public static string graphicsDeviceName { get { return "Stand-in GPU"; } }
	}
}
