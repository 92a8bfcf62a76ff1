// Stand-in for Unity's ScriptableObject: CreateInstance (Awake and OnEnable on creation; deferred while
// EngineLoop is building a scene, like assets loaded with the scene).
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		[NonSerialized] internal bool awoken;

		public ScriptableObject() { }

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			EngineLoop.AwakeScriptableObject(so);
			return so;
		}
	}
}
