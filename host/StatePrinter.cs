/*
 * Prints a readable view of the running game for the host's script. Look lists what a script can
 * aim at: each enabled collider with the screen point of its bounds' center, then each non-label
 * GUI control from EngineLoop's list. State prints the level, frame and time, and whether quit was
 * called. It then prints the loaded scene's own state, chosen by level number, the debug panel
 * when it is showing, the lock-filter settings and any recorded analytics events. Both methods
 * only read engine state and write lines to the given writer.
 */
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>The host's `look` and `state` commands.</summary>
public static class StatePrinter
{
	/// <summary>
	/// Each active collider's object name with its screen point, through the camera that sees its layer
	/// (the highest-depth enabled camera culling that layer with the point in front of it and on screen).
	/// </summary>
	public static void Look(TextWriter w)
	{
		Camera[] cameras = Object.FindObjectsOfType<Camera>();
		foreach (Collider collider in Object.FindObjectsOfType<Collider>())
		{
			if (!collider.enabled)
			{
				continue;
			}
			Camera seenBy = null;
			Vector3 point = Vector3.zero;
			foreach (Camera camera in cameras)
			{
				// A camera is skipped when it is disabled, when it doesn't render the collider's
				// layer, or when it is not deeper than the camera already found. The deepest
				// camera that has the point on screen wins whatever the array order; at equal
				// depth the first one found stays.
				if (!camera.enabled || (camera.cullingMask & (1 << collider.gameObject.layer)) == 0 || (seenBy != null && seenBy.depth >= camera.depth))
				{
					continue;
				}
				Vector3 screen = camera.WorldToScreenPoint(collider.bounds.center);
				// z > 0 means the point is in front of the camera; x and y must lie within the
				// screen size, edges included.
				if (screen.z > 0 && screen.x >= 0 && screen.y >= 0 && screen.x <= Screen.width && screen.y <= Screen.height)
				{
					seenBy = camera;
					point = screen;
				}
			}
			if (seenBy != null)
			{
				// Coordinates round to whole pixels, e.g. (120.6, 40.2) prints as 121 40.
				w.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1:0} {2:0}", collider.gameObject.name, point.x, point.y));
			}
		}
		foreach (EngineLoop.GuiControl control in EngineLoop.GuiControls)
		{
			if (control.kind != "label")
			{
				w.WriteLine(string.Format(CultureInfo.InvariantCulture, "gui {0} {1:0} {2:0}", control.text, control.screenPoint.x, control.screenPoint.y));
			}
		}
	}

	public static void State(TextWriter w)
	{
		w.WriteLine(string.Format(CultureInfo.InvariantCulture, "level {0} frame {1} time {2:0.00}", Application.loadedLevel, Time.frameCount, Time.time));
		if (EngineLoop.QuitCalled)
		{
			w.WriteLine("application quit");
		}
		// A level outside 0..2 adds no scene section, only the lines above.
		switch (Application.loadedLevel)
		{
		case 0:
			IntroScene.State(w);
			break;
		case 1:
			MenuScene.State(w);
			break;
		case 2:
			SalonScene.State(w);
			break;
		}
		if (ParameterTweaker.Instance != null && ParameterTweaker.Instance.showing)
		{
			Tweaker(w);
		}
		HS3LockFilterManager filters = HS3LockFilterManager.Instance;
		if (filters != null)
		{
			w.WriteLine(string.Format(CultureInfo.InvariantCulture, "lock filters hair material {0} cut-off {1:0.000} antialiasing {2} load synchronously {3} spray can {4} tegra {5}",
				filters.finalHairMaterial.name, filters.finalAlphaCutOffInCharacterSelect, QualitySettings.antiAliasing, filters.loadLevelSynchronously,
				filters.finalSprayCanMaterial.name, filters.hasTegraProblems));
		}
		if (MelreDor.Controller.Instance != null)
		{
			foreach (object analyticsEvent in MelreDor.Controller.Instance.Analytics.Events)
			{
				w.WriteLine("analytics " + analyticsEvent);
			}
		}
	}

	// The debug panel's rows as the last frame laid them out; a toggle as [x] or [ ].
	private static void Tweaker(TextWriter w)
	{
		string line = null;
		int row = -1;
		foreach (EngineLoop.GuiControl control in EngineLoop.GuiControls)
		{
			// A line is flushed when the row number changes, so controls that share a row but are
			// not adjacent in the list print as separate lines.
			if (control.row != row && line != null)
			{
				w.WriteLine("tweaker" + line);
				line = null;
			}
			row = control.row;
			// line starts as null, and string concatenation treats null as empty, so the first
			// control needs no special case. E.g. an on toggle "fog" followed by "Reset" in the
			// same row prints "tweaker [x] fog Reset".
			line += control.kind == "toggle" ? (control.on ? " [x] " : " [ ] ") + control.text : " " + control.text;
		}
		if (line != null)
		{
			w.WriteLine("tweaker" + line);
		}
	}
}
