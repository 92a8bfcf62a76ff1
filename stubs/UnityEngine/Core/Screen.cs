// Stand-in for Unity's Screen: a display of the size the setting HAIRSALON_SCREEN (environment variable,
// WIDTHxHEIGHT, e.g. 1366x768) gives, 1024x768 without it; EngineLoop.Reset reads the setting again.
using System;
using System.Globalization;

namespace UnityEngine
{
	public static class Screen
	{
		static int w;
		static int h;

		static Screen()
		{
			ResetResolution();
		}

		public static int width { get { return w; } }
		public static int height { get { return h; } }
		public static float dpi { get { return 160f; } }

		internal static void ResetResolution()
		{
			string size = Environment.GetEnvironmentVariable("HAIRSALON_SCREEN");
			string[] parts = string.IsNullOrEmpty(size) ? new string[] { "1024", "768" } : size.Split('x');
			w = int.Parse(parts[0], CultureInfo.InvariantCulture);
			h = int.Parse(parts[1], CultureInfo.InvariantCulture);
		}
	}
}
