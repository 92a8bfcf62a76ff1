// Stand-in for Unity's TextAsset: a text file asset (Resources.Load serves files as these).
using System;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly string content;

		public TextAsset() : this("") { }

		public TextAsset(string text)
		{
			content = text ?? "";
		}

		public string text { get { return content; } }

		public override string ToString() { return content; }
	}
}
