// Stand-in for Unity's QualitySettings: the values the game sets, kept.
using System;

namespace UnityEngine
{
	public static class QualitySettings
	{
		public static int antiAliasing { get; set; }
	}
}
