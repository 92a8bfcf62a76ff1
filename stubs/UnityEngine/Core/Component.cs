// Stand-in for Unity's Component and Behaviour: gameObject/transform, GetComponent* forwarding, tag,
// SendMessage, Behaviour.enabled (OnEnable/OnDisable as Unity). EngineUpdate/EngineOnDestroy are engine hooks
// (not Unity API) that built-in components of this assembly override.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		[NonSerialized] internal bool awoken;     // Awake sent (or, for built-ins, first active in a scene)
		[NonSerialized] internal bool live;       // OnEnable sent and OnDisable not yet
		[NonSerialized] internal bool started;    // Start sent

		public Component() { }

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }

		public override string name {
			get { return go is null ? base.name : go.name; }
			set { if (go is null) base.name = value; else go.name = value; }
		}

		public bool CompareTag(string tag) { return go.CompareTag(tag); }

		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }

		// Engine hook: once per frame after Update and coroutines, before LateUpdate (see EngineLoop.Frame).
		internal virtual void EngineUpdate() { }

		// Engine hook: when the component is destroyed.
		internal virtual void EngineOnDestroy() { }
	}

	public class Behaviour : Component
	{
		[NonSerialized] internal bool enabledFlag = true;

		public bool enabled {
			get { return enabledFlag; }
			set {
				if (enabledFlag == value) return;
				enabledFlag = value;
				EngineLoop.RefreshComponent(this);
			}
		}
	}
}
