// Stand-in for Unity's SystemInfo: plain fixed values of one machine; the device model and the GPU name are those
// of the settings HAIRSALON_DEVICE_MODEL and HAIRSALON_GPU (environment variables) when they are set.
using System;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceModel { get { return Setting("HAIRSALON_DEVICE_MODEL", "Stand-in Tablet"); } }
		public static string deviceUniqueIdentifier { get { return "00000000000000000000000000000001"; } }
		public static string operatingSystem { get { return "Android OS 7.0 / API-24"; } }
		public static int systemMemorySize { get { return 2048; } }
		public static string graphicsDeviceName { get { return Setting("HAIRSALON_GPU", "Stand-in GPU"); } }

		static string Setting(string name, string fallback)
		{
			string value = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(value) ? fallback : value;
		}
	}
}
