// Stand-in for Unity's Shader (UnityEngine): Find gives a shader of that name, PropertyToID a stable id per
// property name, and the global vectors are kept (readable by GetGlobalVector).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		static readonly Dictionary<int, Vector4> globalVectors = new Dictionary<int, Vector4>();

		public static Shader Find(string name)
		{
			Shader s;
			if (!shaders.TryGetValue(name, out s)) {
				s = new Shader();
				s.name = name;
				shaders[name] = s;
			}
			return s;
		}

		public static int PropertyToID(string name)
		{
			int id;
			if (!ids.TryGetValue(name, out id)) {
				id = ids.Count + 1;
				ids[name] = id;
			}
			return id;
		}

		public static void SetGlobalVector(int nameID, Vector4 vec) { globalVectors[nameID] = vec; }
	}
}
