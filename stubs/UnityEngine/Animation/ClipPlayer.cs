// Stand-in helper (not Unity API) shared by Animation and Animator: writes a clip's field curves into the
// animated object's script components and calls its events' methods on that object (like SendMessage).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class ClipPlayer
	{
		static readonly Dictionary<KeyValuePair<Type, string>, MemberInfo> members = new Dictionary<KeyValuePair<Type, string>, MemberInfo>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		// Writes every curve of the clip at time t.
		public static void Sample(AnimationClip clip, GameObject go, float t)
		{
			if (clip == null) return;
			foreach (AnimationClip.ClipCurve c in clip.curves) {
				Transform target = c.path.Length == 0 ? go.transform : go.transform.Find(c.path);
				if (target == null) continue;
				Component comp = target.GetComponent(c.type);
				if (comp == null) continue;
				MemberInfo m = Member(comp.GetType(), c.property);
				float v = c.curve.Evaluate(t);
				if (m is FieldInfo) ((FieldInfo)m).SetValue(comp, v);
				else if (m is PropertyInfo) ((PropertyInfo)m).SetValue(comp, v);
			}
		}

		static MemberInfo Member(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			MemberInfo found;
			if (members.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType) {
				FieldInfo f = t.GetField(name, Flags | BindingFlags.DeclaredOnly);
				// Only a float field or a writable float property of that name matches, searched
				// up the base types. A curve that Unity would apply to a Transform value, such as
				// localPosition.x, finds no member here and is skipped.
				if (f != null && f.FieldType == typeof(float)) found = f;
				PropertyInfo p = f == null ? t.GetProperty(name, Flags | BindingFlags.DeclaredOnly) : null;
				if (p != null && p.PropertyType == typeof(float) && p.CanWrite) found = p;
			}
			members[key] = found;
			return found;
		}

		// Fires the events whose time lies in (from, to] (or [from, to] when includeFrom), forward only;
		// looping clips fire their events in every cycle passed.
		public static void FireEvents(AnimationClip clip, GameObject go, float from, float to, bool looping, bool includeFrom)
		{
			if (clip == null || clip.clipEvents.Count == 0 || to < from) return;
			float len = clip.length;
			if (looping && len > 0f) {
				int first = Mathf.FloorToInt(from / len), last = Mathf.FloorToInt(to / len);
				if (last - first > 1000) first = last - 1000;
				for (int k = first; k <= last; k++)
					foreach (AnimationEvent e in clip.clipEvents.ToArray()) {
						float t = k * len + e.time;
						if ((t > from || (includeFrom && t == from)) && t <= to) Fire(clip, go, e);
					}
				return;
			}
			foreach (AnimationEvent e in clip.clipEvents.ToArray())
				if ((e.time > from || (includeFrom && e.time == from)) && e.time <= to) Fire(clip, go, e);
		}

		static void Fire(AnimationClip clip, GameObject go, AnimationEvent e)
		{
			if (go == null || go.destroyed) return;
			bool received = false;
			foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) {
				if (mb.destroyed) continue;
				MethodInfo m = null;
				for (Type t = mb.GetType(); t != null && t.Assembly != typeof(Object).Assembly && m == null; t = t.BaseType)
					foreach (MethodInfo c in t.GetMethods(Flags | BindingFlags.DeclaredOnly))
						if (c.Name == e.functionName && c.GetParameters().Length <= 1 && !c.IsGenericMethodDefinition) { m = c; break; }
				if (m == null) continue;
				received = true;
				ParameterInfo[] ps = m.GetParameters();
				object[] args = null;
				if (ps.Length == 1) {
					Type pt = ps[0].ParameterType;
					object arg = null;
					if (pt == typeof(float)) arg = e.floatParameter;
					else if (pt == typeof(int)) arg = e.intParameter;
					else if (pt == typeof(string)) arg = e.stringParameter;
					else if (pt == typeof(AnimationEvent)) arg = e;
					else if (typeof(Object).IsAssignableFrom(pt)) arg = e.objectReferenceParameter;
					else if (pt.IsEnum) arg = Enum.ToObject(pt, e.intParameter);
					args = new object[] { arg };
				}
				try {
					m.Invoke(mb, args);
				} catch (TargetInvocationException ex) {
					Debug.LogException(ex.InnerException ?? ex);
				}
			}
			if (!received)
				Debug.LogError("AnimationEvent '" + e.functionName + "' on animation '" + clip.name + "' has no receiver! Are you missing a component?");
		}
	}
}
