// Stand-in for Unity's Screen: a 1024x768 display unless the host sets another resolution.
using System;

namespace UnityEngine
{
	public static class Screen
	{
		static int w = 1024;
		static int h = 768;

		public static int width { get { return w; } }
		public static int height { get { return h; } }
		public static float dpi { get { return 160f; } }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			w = width;
			h = height;
		}
	}
}
