// Stand-in for Unity's GameObject: components (Transform first), activation (activeSelf/activeInHierarchy,
// Awake/OnEnable/OnDisable sent as Unity does), layer, tag, GetComponent* (children/parent lookups skip
// inactive objects unless asked), SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		internal bool isAsset;
		internal bool dontDestroyOnLoad;
		string _tag = "Untagged";
		int _layer;

		public GameObject(string name)
		{
			this.name = name;
			EngineLoop.Register(this);
			EngineLoop.AddComponentInternal(this, typeof(Transform));
		}

		public Transform transform { get { return (Transform)components[0]; } }

		public int layer {
			get { return _layer; }
			// Any int is stored here; Unity logs an error for a layer outside 0 to 31.
			set { _layer = value; }
		}

		public string tag {
			get { return _tag; }
			// Any string is taken here; Unity throws a UnityException for a tag that is not
			// defined in the Tag Manager.
			set { _tag = value; }
		}

		/// <summary>
		/// This is a plain string compare; Unity logs an error when the tag given is not defined.
		/// </summary>
		public bool CompareTag(string tag) { return _tag == tag; }

		public bool activeSelf { get { return activeSelfFlag; } }

		public bool activeInHierarchy {
			get {
				for (Transform t = transform; !(t is null); t = t.parentInternal)
					if (!t.gameObject.activeSelfFlag) return false;
				return true;
			}
		}

		[Obsolete("GameObject.active is obsolete. Use GameObject.SetActive(), activeSelf or activeInHierarchy.")]
		public bool active {
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value) return;
			activeSelfFlag = value;
			EngineLoop.Refresh(this);
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(rc.m_Type0) is null) AddComponent(rc.m_Type0);
			Component c = EngineLoop.AddComponentInternal(this, componentType);
			EngineLoop.RefreshComponent(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (!c.destroyed && c is T) return (T)(object)c;
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in components)
				if (!c.destroyed && c is T) list.Add((T)(object)c);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(transform, includeInactive, list, true);
			return list.Count > 0 ? list[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(transform, includeInactive, list, false);
			return list.ToArray();
		}

		static bool Collect<T>(Transform t, bool includeInactive, List<T> list, bool firstOnly)
		{
			GameObject go = t.gameObject;
			if (!includeInactive && !go.activeInHierarchy) return false;
			foreach (Component c in go.components) {
				if (!c.destroyed && c is T) {
					list.Add((T)(object)c);
					if (firstOnly) return true;
				}
			}
			foreach (Transform child in t.children.ToArray())
				if (Collect(child, includeInactive, list, firstOnly)) return true;
			return false;
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; !(t is null); t = t.parentInternal) {
				if (!t.gameObject.activeInHierarchy) continue;
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}
	}
}
