// Stand-in for DisplayMetricsUtil, the Android display-density helper bundled with the parental lock:
// the density bucket of Screen.dpi (Android's bucket limits; an unknown dpi of 0 counts as mdpi, Android's default).
using UnityEngine;

public static class DisplayMetricsUtil
{
	// Ordered by density.
	public enum ResolutionType
	{
		ldpi,
		mdpi,
		hdpi,
		xhdpi,
		xxhdpi,
		xxxhdpi
	}

	public static ResolutionType GetResolutionType()
	{
		float dpi = Screen.dpi;
		if (dpi <= 0f) return ResolutionType.mdpi;
		if (dpi <= 120f) return ResolutionType.ldpi;
		if (dpi <= 160f) return ResolutionType.mdpi;
		if (dpi <= 240f) return ResolutionType.hdpi;
		if (dpi <= 320f) return ResolutionType.xhdpi;
		if (dpi <= 480f) return ResolutionType.xxhdpi;
		return ResolutionType.xxxhdpi;
	}
}
