// Stand-in for Unity's MaterialPropertyBlock (UnityEngine): per-renderer property overrides, kept as state.
using System.Collections.Generic;

namespace UnityEngine
{
	public class MaterialPropertyBlock
	{
		internal Dictionary<int, Color> colors = new Dictionary<int, Color>();

		public void SetColor(int nameID, Color value) { colors[nameID] = value; }

		public Color GetColor(int nameID)
		{
			Color c;
			return colors.TryGetValue(nameID, out c) ? c : new Color(0f, 0f, 0f, 0f);
		}

		public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }

		public void Clear() { colors.Clear(); }
	}
}
