using UnityEngine;
using System.Collections.Generic;

/************************************
 * Desc:	Debug parameter panel drawn with OnGUI. Callers paint their rows from Update each frame (headers,
 *			int parameters stepped with < and > through 0..max-1, bool toggles) and get back the value the panel
 *			changed since, else the value they passed. Drawn while the static enabled is on (the debug-menu
 *			button); opened and closed with its own button (showing).
 ***********************************/
public class ParameterTweaker : MonoBehaviour
{
	public static ParameterTweaker Instance;
	/// <summary>
	/// Hides Behaviour.enabled. Because it is static, all instances share it, and it does not
	/// switch the component on or off.
	/// </summary>
	public static new bool enabled;

	enum RowType { Header, Int, Bool }

	class Row
	{
		public RowType type;
		public string key, label;
		public int value, max;
	}

	readonly List<Row> _rows = new List<Row>();
	/// <summary>
	/// Holds the panel's clicks from OnGUI until the caller's next Paint call with that key
	/// collects them.
	/// </summary>
	readonly Dictionary<string, int> _changed = new Dictionary<string, int>();
	int _rowsFrame = -1;
	bool _open;

	public bool showing
	{
		get { return enabled && _open; }
	}

	void Awake()
	{
		Instance = this;
	}

	public void PaintHeader(string text)
	{
		AddRow(RowType.Header, null, text, 0, 0);
	}

	public int PaintParameter(string key, string label, int value, int max)
	{
		AddRow(RowType.Int, key, label, value, max);
		// Returns a change only once, so the caller must store it and pass it back as value from
		// then on.
		return TakeChange(key, value);
	}

	public bool PaintParameter(string label, bool value)
	{
		// The label serves as the key, so two toggles with the same label share one change.
		AddRow(RowType.Bool, label, label, value ? 1 : 0, 2);
		return TakeChange(label, value ? 1 : 0) != 0;
	}

	public void ClearParameters()
	{
		_changed.Clear();
	}

	void AddRow(RowType type, string key, string label, int value, int max)
	{
		// The first row painted in a new frame clears the previous frame's rows, so rows must be
		// repainted every frame.
		if (_rowsFrame != Time.frameCount)
		{
			_rows.Clear();
			_rowsFrame = Time.frameCount;
		}
		Row row = new Row();
		row.type = type;
		row.key = key;
		row.label = label;
		row.value = value;
		row.max = max;
		_rows.Add(row);
	}

	int TakeChange(string key, int value)
	{
		int changed;
		if (_changed.TryGetValue(key, out changed))
		{
			_changed.Remove(key);
			return changed;
		}
		return value;
	}

	void OnGUI()
	{
		if (!enabled)
		{
			return;
		}
		if (GUILayout.Button(_open ? "Close" : "Tweak"))
		{
			_open = !_open;
		}
		// Rows not painted this frame are not drawn, so a caller that stops painting makes its
		// rows disappear.
		if (!_open || _rowsFrame != Time.frameCount)
		{
			return;
		}
		foreach (Row row in _rows)
		{
			switch (row.type)
			{
			case RowType.Header:
				GUILayout.Label(row.label);
				break;
			case RowType.Int:
				GUILayout.BeginHorizontal();
				if (GUILayout.Button("<"))
				{
					// Wraps in both directions. With max 4, < from 0 gives 3 and > from 3 gives 0.
					// max must be above 0.
					_changed[row.key] = (row.value + row.max - 1) % row.max;
				}
				GUILayout.Label(row.label);
				if (GUILayout.Button(">"))
				{
					_changed[row.key] = (row.value + 1) % row.max;
				}
				GUILayout.EndHorizontal();
				break;
			case RowType.Bool:
				if (GUILayout.Toggle(row.value != 0, row.label) != (row.value != 0))
				{
					_changed[row.key] = 1 - row.value;
				}
				break;
			}
		}
	}
}
