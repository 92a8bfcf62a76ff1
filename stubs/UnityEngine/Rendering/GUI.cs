// Stand-in for Unity's immediate-mode GUI (UnityEngine): nothing is drawn. GUILayout gives each control a
// rectangle, stacked down from the screen's top-left (a horizontal group side by side) in rows of one fixed
// height; Button and Toggle report a click in the OnGUI pass of the frame in which a touch began inside it.
// Each frame's controls are kept in EngineLoop.GuiControls. GUI.depth is kept.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		public static int depth { get; set; }

		public static void DrawTexture(Rect position, Texture image) { }
	}

	public static class GUILayout
	{
		const float ControlWidth = 80f;
		const float RowHeight = 36f;

		static int row;
		static int column;
		static bool horizontal;

		public static bool Button(string text)
		{
			return Clicked(Place("button", text, false));
		}

		public static void Label(string text)
		{
			Place("label", text, false);
		}

		public static bool Toggle(bool value, string text)
		{
			return Clicked(Place("toggle", text, value)) ? !value : value;
		}

		public static void BeginHorizontal()
		{
			horizontal = true;
			column = 0;
		}

		public static void EndHorizontal()
		{
			horizontal = false;
			column = 0;
			row++;
		}

		// Before each frame's OnGUI pass: layout starts again at the top-left.
		internal static void BeginPass()
		{
			EngineLoop.GuiControls.Clear();
			row = 0;
			column = 0;
			horizontal = false;
		}

		static Rect Place(string kind, string text, bool on)
		{
			Rect rect = new Rect(column * ControlWidth, row * RowHeight, ControlWidth, RowHeight);
			EngineLoop.GuiControl control = new EngineLoop.GuiControl();
			control.kind = kind;
			control.text = text;
			control.on = on;
			control.row = row;
			control.screenPoint = new Vector2(rect.x + rect.width / 2f, Screen.height - rect.y - rect.height / 2f);
			EngineLoop.GuiControls.Add(control);
			if (horizontal) {
				column++;
			} else {
				row++;
			}
			return rect;
		}

		static bool Clicked(Rect rect)
		{
			foreach (Touch touch in Input.touches) {
				float x = touch.position.x;
				float y = Screen.height - touch.position.y;
				if (touch.phase == TouchPhase.Began && x >= rect.x && x < rect.x + rect.width && y >= rect.y && y < rect.y + rect.height) {
					return true;
				}
			}
			return false;
		}
	}

	public enum TextAlignment
	{
		Center = 1
	}
}
