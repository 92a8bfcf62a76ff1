// Stand-in for Unity's LayerMask and the project's layer names (Default 0, TransparentFX 1,
// Ignore Raycast 2, Water 4, UI 5, ToolGUI 8).
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] names = new string[32];

		static LayerMask()
		{
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
			names[8] = "ToolGUI";
		}

		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < names.Length; i++)
				if (names[i] != null && names[i] == layerName) return i;
			return -1;
		}
	}
}
