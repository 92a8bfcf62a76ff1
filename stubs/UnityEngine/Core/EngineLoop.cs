// Not Unity API: the host's and the tests' driver of the stand-in engine. It keeps the scene's objects,
// sends Unity's messages (found by name), runs one frame at a time in Unity's order, loads scenes built in
// code, marks prefab assets, feeds touches and keys, serves registered resources.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		public const float FrameTime = 1f / 30f;

		// Set when Application.Quit() was called.
		public static bool QuitCalled;

		// Debug.Log* also write to the console (stderr) when true.
		public static bool LogToConsole = true;

		internal static readonly List<GameObject> gameObjects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<ScriptableObject> pendingScriptableObjects = new List<ScriptableObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		static readonly Dictionary<int, KeyValuePair<string, Action>> scenes = new Dictionary<int, KeyValuePair<string, Action>>();
		static int building;
		internal static int suppress;
		internal static int pendingLevel = -1;
		internal static AsyncOperation pendingAsync;

		// A GUILayout control of the last frame's OnGUI pass: kind (button, toggle, label), its text, a toggle's
		// value, its layout row and its centre in screen pixels (origin bottom-left).
		public class GuiControl
		{
			public string kind;
			public string text;
			public bool on;
			public int row;
			public Vector2 screenPoint;
		}

		public static readonly List<GuiControl> GuiControls = new List<GuiControl>();

		internal class PendingInvoke
		{
			public MonoBehaviour owner;
			public string method;
			public float due;
		}

		// ---- scenes ----

		public static void RegisterScene(int level, string name, Action build)
		{
			scenes[level] = new KeyValuePair<string, Action>(name, build);
		}

		// Loads a scene now: unloads the current scene's objects (not DontDestroyOnLoad ones, not assets),
		// then runs its builder in building mode.
		public static void LoadScene(int level)
		{
			KeyValuePair<string, Action> scene;
			if (!scenes.TryGetValue(level, out scene)) {
				Debug.LogError("Scene " + level + " couldn't be loaded because it has not been registered.");
				return;
			}
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject go in gameObjects)
				if (!go.destroyed && !go.isAsset && go.transform.parentInternal is null && !go.dontDestroyOnLoad) roots.Add(go);
			DestroyHierarchies(roots);
			Compact();
			Application.loadedLevelIndex = level;
			Build(scene.Value);
		}

		// Runs `build` in building mode: objects created, activated or instantiated inside get no messages
		// until it returns; then Awake and OnEnable are sent in creation order.
		public static void Build(Action build)
		{
			building++;
			try {
				build();
			} finally {
				building--;
			}
			if (building > 0) return;
			foreach (ScriptableObject so in pendingScriptableObjects.ToArray()) AwakeScriptableObject(so);
			pendingScriptableObjects.Clear();
			for (int i = 0; i < components.Count; i++) RefreshComponent(components[i]);
		}

		// Marks a GameObject hierarchy as an asset (a prefab): no messages, not found by FindObjectOfType,
		// kept across scene loads.
		public static void MakeAsset(GameObject root)
		{
			root.isAsset = true;
			foreach (Transform child in root.transform.children) MakeAsset(child.gameObject);
		}

		public static void RegisterResource(string path, Object asset)
		{
			resources[path] = asset;
		}

		// ---- input ----

		public static void SetTouch(int fingerId, Vector2 pos) { Input.SetTouch(fingerId, pos); }
		public static void ReleaseTouch(int fingerId) { Input.ReleaseTouch(fingerId); }
		public static void PressKey(KeyCode key) { Input.PressKey(key); }

		// ---- the frame ----

		// One frame of 1/30 s in Unity's order: time, input, FixedUpdate, Start, Update, coroutines and Invoke,
		// Component.EngineUpdate, LateUpdate, OnGUI, then pending Destroy and pending scene load.
		public static void Frame()
		{
			// Every frame moves time on by exactly 1/30 s, whatever the real time taken; in Unity
			// the step follows the real time elapsed.
			Time.Advance(FrameTime);
			Input.Advance();

			StartPass();
			while (Time.fixedTimeD + Time.fixedDeltaTime <= Time.timeD + 1e-6) {
				Time.fixedTimeD += Time.fixedDeltaTime;
				Time.inFixedStep = true;
				try {
					SendToStarted("FixedUpdate");
				} finally {
					Time.inFixedStep = false;
				}
			}
			StartPass();
			SendToStarted("Update");
			RunCoroutines();
			RunInvokes();
			int n = components.Count;
			for (int i = 0; i < n; i++) {
				Component c = components[i];
				if (c.destroyed || !c.awoken || c.go.isAsset || !c.go.activeInHierarchy) continue;
				Behaviour b = c as Behaviour;
				if (!(b is null) && !b.enabledFlag) continue;
				try {
					c.EngineUpdate();
				} catch (Exception e) {
					Debug.LogException(e);
				}
			}
			SendToStarted("LateUpdate");
			GUILayout.BeginPass();
			// OnGUI is sent once per frame here. Unity sends it at least twice per frame, for a
			// Layout event and a Repaint event, and once more for each input event.
			SendToStarted("OnGUI");
			EndOfFrame();
		}

		// The app goes to the background (true) or comes back (false): OnApplicationPause to the active behaviours.
		public static void Pause(bool pause)
		{
			SendToStarted("OnApplicationPause", pause);
		}

		static void StartPass()
		{
			for (int i = 0; i < components.Count; i++) {
				MonoBehaviour mb = components[i] as MonoBehaviour;
				if (mb is null || mb.started || !mb.live || mb.destroyed) continue;
				mb.started = true;
				Send(mb, "Start");
			}
		}

		static void SendToStarted(string message, object arg = null)
		{
			int n = components.Count;
			for (int i = 0; i < n; i++) {
				MonoBehaviour mb = components[i] as MonoBehaviour;
				if (mb is null || !mb.started || !mb.live || mb.destroyed || mb.go.isAsset) continue;
				Send(mb, message, arg);
			}
		}

		static void RunCoroutines()
		{
			Coroutine[] list = coroutines.ToArray();
			foreach (Coroutine co in list) {
				if (co.done) continue;
				if (co.owner.destroyed) { co.done = true; continue; }
				// Only a Coroutine, an AsyncOperation or a WaitForSeconds has its own condition
				// here. Any other yielded value, such as WaitForEndOfFrame, WaitForFixedUpdate, a
				// CustomYieldInstruction or a nested IEnumerator, resumes in the next frame's pass
				// after Update. Unity resumes each of those at its own point or on its own
				// condition.
				object w = co.waitFor;
				bool ready;
				if (w is Coroutine) ready = ((Coroutine)w).done;
				else if (w is AsyncOperation) ready = ((AsyncOperation)w).isDone;
				else if (w is WaitForSeconds) ready = Time.frameCount > co.yieldFrame && Time.time >= co.resumeTime;
				else ready = Time.frameCount > co.yieldFrame;
				if (ready) StepCoroutine(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static void StepCoroutine(Coroutine co)
		{
			bool more;
			try {
				more = co.routine.MoveNext();
			} catch (Exception e) {
				Debug.LogException(e);
				more = false;
			}
			if (!more) {
				co.done = true;
				foreach (Coroutine waiting in coroutines.ToArray())
					if (!waiting.done && waiting.waitFor == (object)co) StepCoroutine(waiting);
				return;
			}
			co.waitFor = co.routine.Current;
			co.yieldFrame = Time.frameCount;
			WaitForSeconds wait = co.waitFor as WaitForSeconds;
			if (wait != null) co.resumeTime = Time.time + wait.seconds;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines)
				if (co.owner == (object)owner) co.done = true;
		}

		static void RunInvokes()
		{
			foreach (PendingInvoke inv in invokes.ToArray()) {
				if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
				if (Time.time < inv.due) continue;
				invokes.Remove(inv);
				if (!SendMessageTo(inv.owner, inv.method, null))
					Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
			}
		}

		static void EndOfFrame()
		{
			while (pendingDestroy.Count > 0) {
				Object[] list = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in list)
					if (!o.destroyed) DestroyNow(o);
			}
			Compact();
			if (pendingLevel >= 0) {
				int level = pendingLevel;
				pendingLevel = -1;
				LoadScene(level);
			}
			if (pendingAsync != null) {
				AsyncOperation op = pendingAsync;
				if (!op.allowSceneActivation) {
					op.progressValue = 0.9f;
				} else {
					// With activation allowed, the scene loads at the end of this frame and the
					// operation finishes at once. In Unity the load runs over several frames while
					// progress climbs.
					pendingAsync = null;
					LoadScene(op.level);
					op.progressValue = 1f;
					op.done = true;
				}
			}
		}

		static void Compact()
		{
			components.RemoveAll(c => c.destroyed);
			gameObjects.RemoveAll(g => g.destroyed);
		}

		// Destroys everything (scene objects, DontDestroyOnLoad ones, assets), clears input, pending work,
		// registered scenes and resources and PlayerPrefs; Time back to 0, loadedLevel -1.
		public static void Reset()
		{
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject go in gameObjects)
				if (!go.destroyed && go.transform.parentInternal is null) roots.Add(go);
			DestroyHierarchies(roots);
			gameObjects.Clear();
			components.Clear();
			pendingDestroy.Clear();
			pendingScriptableObjects.Clear();
			coroutines.Clear();
			invokes.Clear();
			GuiControls.Clear();
			resources.Clear();
			scenes.Clear();
			building = 0;
			suppress = 0;
			pendingLevel = -1;
			pendingAsync = null;
			QuitCalled = false;
			Time.ResetTime();
			Input.ResetInput();
			Application.loadedLevelIndex = -1;
			Application.targetFrameRate = -1;
			Screen.ResetResolution();
			QualitySettings.antiAliasing = 0;
			PlayerPrefs.DeleteAll();
		}

		// ---- objects ----

		internal static void Register(GameObject go)
		{
			gameObjects.Add(go);
		}

		internal static Component AddComponentInternal(GameObject go, Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type)) {
				if (go.components.Count > 0) {
					Transform old = go.transform;
					if (type == old.GetType()) return old;
					Transform t = (Transform)Activator.CreateInstance(type, true);
					t.go = go;
					t.localPos = old.localPos;
					t.localRot = old.localRot;
					t.localScl = old.localScl;
					t.parentInternal = old.parentInternal;
					if (!(t.parentInternal is null)) t.parentInternal.children[t.parentInternal.children.IndexOf(old)] = t;
					foreach (Transform child in old.children) { child.parentInternal = t; t.children.Add(child); }
					old.children.Clear();
					old.destroyed = true;
					go.components[0] = t;
					components[components.IndexOf(old)] = t;
					return t;
				}
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = go;
			go.components.Add(c);
			components.Add(c);
			return c;
		}

		// Sends Awake/OnEnable/OnDisable to every component of go's hierarchy whose state changed.
		internal static void Refresh(GameObject go)
		{
			if (building > 0 || suppress > 0 || go.isAsset) return;
			List<Component> list = new List<Component>();
			CollectComponents(go.transform, list);
			foreach (Component c in list) RefreshComponent(c);
		}

		static void CollectComponents(Transform t, List<Component> list)
		{
			list.AddRange(t.gameObject.components);
			foreach (Transform child in t.children) CollectComponents(child, list);
		}

		internal static void RefreshComponent(Component c)
		{
			if (building > 0 || suppress > 0 || c.destroyed || c.go is null || c.go.isAsset) return;
			bool act = c.go.activeInHierarchy;
			if (act && !c.awoken) {
				c.awoken = true;
				if (c is MonoBehaviour) Send(c, "Awake");
				if (c.destroyed) return;
				act = c.go.activeInHierarchy;
			}
			Behaviour b = c as Behaviour;
			bool want = act && c.awoken && (b is null || b.enabledFlag);
			if (want && !c.live) {
				c.live = true;
				if (c is MonoBehaviour) Send(c, "OnEnable");
			} else if (!want && c.live) {
				c.live = false;
				if (c is MonoBehaviour) {
					Send(c, "OnDisable");
					if (!act) StopCoroutines((MonoBehaviour)c);
				}
			}
		}

		internal static void AwakeScriptableObject(ScriptableObject so)
		{
			if (building > 0) { pendingScriptableObjects.Add(so); return; }
			if (so.awoken) return;
			so.awoken = true;
			Send(so, "Awake");
			Send(so, "OnEnable");
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (!(go is null)) {
				DestroyHierarchies(new List<GameObject> { go });
				return;
			}
			Component c = obj as Component;
			if (!(c is null)) {
				if (c is Transform) {
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					return;
				}
				if (c.live) {
					c.live = false;
					if (c is MonoBehaviour) Send(c, "OnDisable");
				}
				if (c.awoken && c is MonoBehaviour) Send(c, "OnDestroy");
				FinishComponent(c);
				c.go.components.Remove(c);
				return;
			}
			ScriptableObject so = obj as ScriptableObject;
			if (!(so is null) && so.awoken) {
				Send(so, "OnDisable");
				Send(so, "OnDestroy");
			}
			obj.destroyed = true;
		}

		// OnDisable for every live component of the hierarchies, then OnDestroy, then they are gone.
		static void DestroyHierarchies(List<GameObject> roots)
		{
			List<Component> list = new List<Component>();
			foreach (GameObject root in roots) CollectComponents(root.transform, list);
			foreach (Component c in list) {
				if (c.destroyed || !c.live) continue;
				c.live = false;
				if (c is MonoBehaviour) {
					StopCoroutines((MonoBehaviour)c);
					Send(c, "OnDisable");
				}
			}
			foreach (Component c in list)
				if (!c.destroyed && c.awoken && c is MonoBehaviour) Send(c, "OnDestroy");
			foreach (Component c in list)
				if (!c.destroyed) FinishComponent(c);
			foreach (GameObject root in roots) {
				Transform t = root.transform;
				if (!(t.parentInternal is null)) {
					t.parentInternal.children.Remove(t);
					t.parentInternal = null;
				}
				MarkDestroyed(t);
			}
		}

		static void FinishComponent(Component c)
		{
			c.destroyed = true;
			if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c);
			try {
				c.EngineOnDestroy();
			} catch (Exception e) {
				Debug.LogException(e);
			}
		}

		static void MarkDestroyed(Transform t)
		{
			t.gameObject.destroyed = true;
			foreach (Component c in t.gameObject.components) c.destroyed = true;
			foreach (Transform child in t.children) MarkDestroyed(child);
		}

		// Active scene objects of the given type (components of active GameObjects, or active GameObjects).
		internal static IEnumerable<Object> FindSceneObjects(Type type)
		{
			if (type == typeof(GameObject)) {
				foreach (GameObject go in gameObjects.ToArray())
					if (!go.destroyed && !go.isAsset && go.activeInHierarchy) yield return go;
				yield break;
			}
			foreach (Component c in components.ToArray())
				if (!c.destroyed && type.IsInstanceOfType(c) && !c.go.isAsset && c.go.activeInHierarchy) yield return c;
		}

		// ---- messages ----

		static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
		static readonly Assembly engineAssembly = typeof(Object).Assembly;

		// The most-derived method of that name declared by a game class (any visibility), taking no
		// argument or one argument.
		static MethodInfo FindMethod(Type type, string name)
		{
			(Type, string) key = (type, name);
			MethodInfo found;
			if (methodCache.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t.Assembly != engineAssembly; t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
					if (found == null || m.GetParameters().Length == 0) found = m;
				}
				if (found != null) break;
			}
			methodCache[key] = found;
			return found;
		}

		static void Send(Object target, string message)
		{
			Send(target, message, null);
		}

		static void Send(Object target, string message, object arg)
		{
			MethodInfo m = FindMethod(target.GetType(), message);
			if (m != null) Call(target, m, arg);
		}

		internal static bool SendMessageTo(Object target, string name, object arg)
		{
			MethodInfo m = FindMethod(target.GetType(), name);
			if (m == null) return false;
			Call(target, m, arg);
			return true;
		}

		static void Call(Object target, MethodInfo m, object arg)
		{
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1) {
				if (arg == null && ps[0].ParameterType.IsValueType) arg = Activator.CreateInstance(ps[0].ParameterType);
				args = new object[] { arg };
			}
			try {
				object result = m.Invoke(target, args);
				System.Collections.IEnumerator routine = result as System.Collections.IEnumerator;
				if (routine != null && target is MonoBehaviour) ((MonoBehaviour)target).StartCoroutine(routine);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException ?? e);
			}
		}
	}
}
