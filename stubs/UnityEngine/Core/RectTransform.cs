// Stand-in for Unity's RectTransform: a Transform with the UI layout values the game reads and writes
// (anchoredPosition, sizeDelta). AddComponent<RectTransform>() replaces the object's Transform, as in Unity.
using System;

namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		public Vector2 anchoredPosition;
		public Vector2 sizeDelta;

		internal RectTransform() { }
	}
}
