// Stand-in for Unity's Resources.Load: returns the asset the host registered under the path
// (EngineLoop.RegisterResource); otherwise a file <AppContext.BaseDirectory>/Resources/<path>.json|.txt|.bytes
// is served as a TextAsset; otherwise null.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset;
			if (EngineLoop.resources.TryGetValue(path, out asset) && asset && systemTypeInstance.IsInstanceOfType(asset))
				return asset;
			if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
			foreach (string ext in new string[] { ".json", ".txt", ".bytes" }) {
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
				if (File.Exists(file)) {
					TextAsset text = new TextAsset(File.ReadAllText(file));
					text.name = Path.GetFileName(path);
					return text;
				}
			}
			return null;
		}
	}
}
