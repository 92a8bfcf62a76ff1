// Stand-in for the clone behind Unity's Object.Instantiate (not public API). Copies a GameObject hierarchy
// (or a ScriptableObject) by reflection: game types get their serialized fields (public or [SerializeField],
// not [NonSerialized], static, const or readonly) copied as Unity's serializer would; types of this engine
// assembly get all instance fields except [NonSerialized]. Arrays, List<T>, [Serializable] classes/structs,
// AnimationCurve and Gradient are copied deeply; references to objects inside the cloned hierarchy point to
// their clones; other Object references (assets) are kept.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly Assembly engine = typeof(Object).Assembly;
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, bool> plainCache = new Dictionary<Type, bool>();
		const int MaxDepth = 10;

		internal static Object Instantiate(Object original, Transform parent, bool setPose, Vector3 position, Quaternion rotation)
		{
			if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			ScriptableObject so = original as ScriptableObject;
			if (!(so is null)) {
				ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
				Dictionary<Object, Object> none = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
				CopyFields(so, copy, so.GetType(), none, 0);
				copy.name = so.name + "(Clone)";
				EngineLoop.AwakeScriptableObject(copy);
				return copy;
			}
			GameObject srcGo = original as GameObject;
			if (srcGo is null && original is Component) srcGo = ((Component)original).gameObject;
			// Unity's Instantiate also copies other assets such as materials or meshes. This stub
			// throws for any Object that is not a GameObject, a Component or a ScriptableObject.
			if (srcGo is null) throw new ArgumentException("Instantiate of " + original.GetType().Name + " is not supported by the stand-in.");

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<Component> sources = new List<Component>();
			GameObject clone;
			EngineLoop.suppress++;
			try {
				clone = CloneObjects(srcGo.transform, null, map, sources);
				clone.name = srcGo.name + "(Clone)";
				foreach (Component src in sources) {
					Component dst = (Component)map[src];
					Behaviour b = src as Behaviour;
					if (!(b is null)) ((Behaviour)dst).enabledFlag = b.enabledFlag;
					if (src is Transform) {
						// Of a RectTransform's own data, this stub copies only anchoredPosition
						// and sizeDelta, whereas Unity's clone also keeps its anchors and pivot.
						RectTransform rs = src as RectTransform;
						if (!(rs is null)) {
							((RectTransform)dst).anchoredPosition = rs.anchoredPosition;
							((RectTransform)dst).sizeDelta = rs.sizeDelta;
						}
						continue;
					}
					CopyFields(src, dst, src.GetType(), map, 0);
				}
				Transform t = clone.transform;
				// Unity treats a given position and rotation as world space even when a parent is
				// given. Here they become the root's local pose, and SetParent(parent, false)
				// keeps that pose, so the clone lands at that position and rotation relative to
				// the parent.
				if (setPose) {
					t.localPos = position;
					t.localRot = Quaternion.Normalize(rotation);
				}
				if (!(parent is null)) t.SetParent(parent, false);
			} finally {
				EngineLoop.suppress--;
			}
			EngineLoop.Refresh(clone);
			return map[original];
		}

		static GameObject CloneObjects(Transform src, Transform parent, Dictionary<Object, Object> map, List<Component> sources)
		{
			GameObject s = src.gameObject;
			GameObject d = new GameObject(s.name);
			map[s] = d;
			d.layer = s.layer;
			d.tag = s.tag;
			d.hideFlags = s.hideFlags;
			d.activeSelfFlag = s.activeSelfFlag;
			foreach (Component c in s.components) {
				if (c.destroyed) continue;
				Component copy = EngineLoop.AddComponentInternal(d, c.GetType());
				map[c] = copy;
				sources.Add(c);
			}
			Transform dt = d.transform;
			dt.localPos = src.localPos;
			dt.localRot = src.localRot;
			dt.localScl = src.localScl;
			if (!(parent is null)) {
				dt.parentInternal = parent;
				parent.children.Add(dt);
			}
			foreach (Transform child in src.children)
				if (!child.gameObject.destroyed) CloneObjects(child, dt, map, sources);
			return d;
		}

		// ---- fields ----

		static bool IsEngine(Type t) { return t.Assembly == engine; }

		static bool IsSystem(Type t)
		{
			string ns = t.Namespace ?? "";
			return t.Assembly == typeof(object).Assembly || ns == "System" || ns.StartsWith("System.");
		}

		static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] cached;
			if (fieldCache.TryGetValue(type, out cached)) return cached;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType) {
				if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
					|| t == typeof(ScriptableObject) || t == typeof(Transform)) break;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsNotSerialized) continue;
					if (!IsEngine(t)) {
						if (f.IsInitOnly || f.IsLiteral) continue;
						if (!f.IsPublic && f.GetCustomAttribute(typeof(SerializeField)) == null) continue;
						if (!IsSerializable(f.FieldType, 0)) continue;
					}
					list.Add(f);
				}
			}
			cached = list.ToArray();
			fieldCache[type] = cached;
			return cached;
		}

		// Whether Unity's serializer stores a field of this type (for game types).
		static bool IsSerializable(Type t, int depth)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t == typeof(object) || t.IsInterface) return false;
			if (depth > 0 && (t.IsArray || IsList(t))) return false;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), depth + 1);
			if (IsList(t)) return IsSerializable(t.GetGenericArguments()[0], depth + 1);
			if (IsEngine(t)) return t.IsValueType || t == typeof(AnimationCurve) || t == typeof(Gradient) || t.IsSerializable;
			if (IsSystem(t)) return false;
			return t.IsSerializable && !t.IsAbstract && !t.IsGenericTypeDefinition;
		}

		static bool IsList(Type t)
		{
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		}

		// Value types without references inside: copied as they are.
		static bool IsPlain(Type t)
		{
			bool plain;
			if (plainCache.TryGetValue(t, out plain)) return plain;
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) plain = true;
			else if (!t.IsValueType) plain = false;
			else {
				plainCache[t] = true;   // recursion guard
				plain = true;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (!IsPlain(f.FieldType)) { plain = false; break; }
			}
			plainCache[t] = plain;
			return plain;
		}

		static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
		{
			bool unityRules = !IsEngine(type);
			foreach (FieldInfo f in Fields(type))
				f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, unityRules, depth));
		}

		static object CopyValue(object v, Type type, Dictionary<Object, Object> map, bool unityRules, int depth)
		{
			if (typeof(Object).IsAssignableFrom(type)) {
				if (v == null) return null;
				Object mapped;
				return map.TryGetValue((Object)v, out mapped) ? mapped : v;
			}
			if (type == typeof(string)) return v == null && unityRules ? "" : v;
			if (IsPlain(type)) return v;
			if (depth >= MaxDepth) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type.IsArray) {
				Type et = type.GetElementType();
				Array a = v as Array;
				if (a == null) return unityRules ? Array.CreateInstance(et, 0) : null;
				if (IsPlain(et)) return a.Clone();
				Array copy = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), et, map, unityRules, depth + 1), i);
				return copy;
			}
			if (IsList(type)) {
				IList l = v as IList;
				if (l == null) return unityRules ? Activator.CreateInstance(type) : null;
				Type et = type.GetGenericArguments()[0];
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in l) copy.Add(IsPlain(et) ? item : CopyValue(item, et, map, unityRules, depth + 1));
				return copy;
			}
			if (type.IsValueType) {
				if (v == null) return Activator.CreateInstance(type);
				object copy = RuntimeHelpers.GetUninitializedObject(type);
				CopyFields(v, copy, type, map, depth + 1);
				return copy;
			}
			if (IsCopiedClass(type)) {
				Type actual = v == null ? type : v.GetType();
				if (v == null && (!unityRules || type.IsAbstract)) return null;
				object copy = New(actual);
				if (v != null) CopyFields(v, copy, actual, map, depth + 1);
				return copy;
			}
			return v;   // other references (engine-type fields only): kept
		}

		static bool IsCopiedClass(Type t)
		{
			if (typeof(Delegate).IsAssignableFrom(t) || t == typeof(object) || t.IsInterface) return false;
			if (IsEngine(t)) return t == typeof(AnimationCurve) || t == typeof(Gradient) || t.IsSerializable;
			return !IsSystem(t) && t.IsSerializable;
		}

		static object New(Type t)
		{
			if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return RuntimeHelpers.GetUninitializedObject(t);
		}
	}
}
