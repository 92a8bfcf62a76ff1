// Stand-in for Unity's UnityEngine.Object: name, fake-null (a destroyed object compares equal to null and
// tests false), Instantiate (deep clone, see Cloner), deferred Destroy, FindObjectOfType(s), DontDestroyOnLoad.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int nextInstanceID = 1;

		[NonSerialized] string _name = "";
		[NonSerialized] internal bool destroyed;
		[NonSerialized] readonly int instanceID;
		[NonSerialized] HideFlags _hideFlags;

		public Object()
		{
			instanceID = nextInstanceID++;
		}

		public virtual string name {
			get { return _name; }
			set { _name = value; }
		}

		public HideFlags hideFlags {
			get { return _hideFlags; }
			set { _hideFlags = value; }
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override int GetHashCode() { return instanceID; }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o is null && other != null) return false;
			return Compare(this, o);
		}

		static bool Compare(Object a, Object b)
		{
			bool aNull = a is null, bNull = b is null;
			if (aNull && bNull) return true;
			if (bNull) return a.destroyed;
			if (aNull) return b.destroyed;
			return ReferenceEquals(a, b);
		}

		public static bool operator ==(Object x, Object y) { return Compare(x, y); }
		public static bool operator !=(Object x, Object y) { return !Compare(x, y); }
		public static implicit operator bool(Object exists) { return !(exists is null) && !exists.destroyed; }

		// ---- Instantiate ----

		public static Object Instantiate(Object original)
		{
			return Cloner.Instantiate(original, null, false, default(Vector3), default(Quaternion));
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Instantiate(original, null, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Instantiate(original, null, false, default(Vector3), default(Quaternion));
		}

		// ---- Destroy ----

		public static void Destroy(Object obj)
		{
			if (obj is null || obj.destroyed) return;
			EngineLoop.pendingDestroy.Add(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (obj is null || obj.destroyed) return;
			EngineLoop.DestroyNow(obj);
		}

		/// <summary>
		/// Any GameObject gets the flag here, child or not, while Unity honours DontDestroyOnLoad
		/// only for root GameObjects and warns otherwise.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go is null && target is Component) go = ((Component)target).gameObject;
			if (!(go is null)) go.dontDestroyOnLoad = true;
		}

		// ---- Find ----

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (Object o in EngineLoop.FindSceneObjects(typeof(T))) return (T)o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in EngineLoop.FindSceneObjects(typeof(T))) list.Add((T)o);
			return list.ToArray();
		}
	}

	[Flags]
	public enum HideFlags
	{
		HideAndDontSave = 61
	}
}
