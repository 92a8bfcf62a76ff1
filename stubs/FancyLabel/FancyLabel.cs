// Stand-in for FancyLabel, the community OnGUI rich-text label (colour codes like "#rrggbbaa", bold/italic fonts):
// draws nothing, as GUI draws nothing in the engine stand-in.
using UnityEngine;

public static class FancyLabel
{
	public static void DrawTextWithSize(Rect rect, string text, Font normalFont, Font boldFont, Font italicFont, int size, TextAlignment alignment, float padding)
	{
	}
}
