// Stand-in for Unity's immediate-mode GUI (UnityEngine): GUI and GUILayout draw nothing and are never clicked;
// GUI.depth is kept.
namespace UnityEngine
{
	public static class GUI
	{
		public static int depth { get; set; }

		public static void DrawTexture(Rect position, Texture image) { }
	}

	public static class GUILayout
	{
		public static bool Button(string text) { return false; }
		public static void Label(string text) { }
		public static bool Toggle(bool value, string text) { return value; }
		public static void BeginHorizontal() { }
		public static void EndHorizontal() { }
	}

	public enum TextAlignment
	{
		Center = 1
	}
}
