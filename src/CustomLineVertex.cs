// One point of a hair strand's line: hair-local position (z carries the length data) and its authored colour.
using UnityEngine;

public struct CustomLineVertex
{
	public Vector3 position;
	public Color32 color;
}
