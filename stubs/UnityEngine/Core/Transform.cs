// Stand-in for Unity's Transform: hierarchy and local/world pose. World maths as Unity:
// world = parent.localToWorldMatrix * TRS(local); the inverse transforms undo each level in turn
// (scale inverted safely, 0 stays 0) as Unity does. Setting `parent` keeps the world pose.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Vector3 localPos = new Vector3(0f, 0f, 0f);
		[NonSerialized] internal Quaternion localRot = Quaternion.identity;
		[NonSerialized] internal Vector3 localScl = new Vector3(1f, 1f, 1f);
		[NonSerialized] internal Transform parentInternal;
		[NonSerialized] internal List<Transform> children = new List<Transform>();

		internal Transform() { }

		// ---- local ----

		public Vector3 localPosition {
			get { return localPos; }
			set { localPos = value; }
		}

		public Quaternion localRotation {
			get { return localRot; }
			set { localRot = Quaternion.Normalize(value); }
		}

		public Vector3 localScale {
			get { return localScl; }
			set { localScl = value; }
		}

		// ---- world ----

		public Vector3 position {
			get { return parentInternal is null ? localPos : parentInternal.TransformPoint(localPos); }
			set { localPos = parentInternal is null ? value : parentInternal.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return parentInternal is null ? localRot : parentInternal.rotation * localRot; }
			set {
				Quaternion q = Quaternion.Normalize(value);
				localRot = parentInternal is null ? q : Quaternion.Normalize(Quaternion.Inverse(parentInternal.rotation) * q);
			}
		}

		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale {
			get {
				Quaternion r = rotation;
				return new Vector3(
					Vector3.Dot(r * new Vector3(1f, 0f, 0f), TransformVector(new Vector3(1f, 0f, 0f))),
					Vector3.Dot(r * new Vector3(0f, 1f, 0f), TransformVector(new Vector3(0f, 1f, 0f))),
					Vector3.Dot(r * new Vector3(0f, 0f, 1f), TransformVector(new Vector3(0f, 0f, 1f))));
			}
		}

		/// <summary>
		/// These are read-only here, while Unity also lets up and forward be set and adds right.
		/// </summary>
		public Vector3 up { get { return rotation * new Vector3(0f, 1f, 0f); } }
		public Vector3 forward { get { return rotation * new Vector3(0f, 0f, 1f); } }

		public Matrix4x4 localToWorldMatrix {
			get {
				Matrix4x4 m = Matrix4x4.TRS(localPos, localRot, localScl);
				return parentInternal is null ? m : parentInternal.localToWorldMatrix * m;
			}
		}

		public Matrix4x4 worldToLocalMatrix {
			get {
				Vector3 s = localScl;
				Matrix4x4 inv = Matrix4x4.TRS(new Vector3(0f, 0f, 0f), new Quaternion(0f, 0f, 0f, 1f),
					new Vector3(InvSafe(s.x), InvSafe(s.y), InvSafe(s.z)))
					* Matrix4x4.TRS(new Vector3(0f, 0f, 0f), Quaternion.Inverse(localRot), new Vector3(1f, 1f, 1f))
					* Matrix4x4.TRS(-localPos, new Quaternion(0f, 0f, 0f, 1f), new Vector3(1f, 1f, 1f));
				return parentInternal is null ? inv : inv * parentInternal.worldToLocalMatrix;
			}
		}

		static float InvSafe(float f) { return Math.Abs(f) < 1e-5f ? 0f : 1f / f; }

		static Vector3 DivSafe(Vector3 v, Vector3 s)
		{
			return new Vector3(v.x * InvSafe(s.x), v.y * InvSafe(s.y), v.z * InvSafe(s.z));
		}

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = localRot * Vector3.Scale(localScl, position) + localPos;
			return parentInternal is null ? p : parentInternal.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = parentInternal is null ? position : parentInternal.InverseTransformPoint(position);
			return DivSafe(Quaternion.Inverse(localRot) * (p - localPos), localScl);
		}

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

		public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }

		public Vector3 TransformVector(Vector3 vector)
		{
			Vector3 v = localRot * Vector3.Scale(localScl, vector);
			return parentInternal is null ? v : parentInternal.TransformVector(v);
		}

		public Vector3 InverseTransformVector(Vector3 vector)
		{
			Vector3 v = parentInternal is null ? vector : parentInternal.InverseTransformVector(vector);
			return DivSafe(Quaternion.Inverse(localRot) * v, localScl);
		}

		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self)
				localRotation = localRot * Quaternion.AngleAxis(angle, axis);
			else
				rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(dir, worldUp);
		}

		// ---- hierarchy ----

		public Transform parent {
			get { return parentInternal; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(parent, parentInternal)) return;
			for (Transform t = parent; !(t is null); t = t.parentInternal) {
				if (ReferenceEquals(t, this)) {
					Debug.LogError("Can't set the parent of " + name + " to one of its children.");
					return;
				}
			}
			Vector3 wPos = position;
			Quaternion wRot = rotation;
			Vector3 wx = TransformVector(new Vector3(1f, 0f, 0f));
			Vector3 wy = TransformVector(new Vector3(0f, 1f, 0f));
			Vector3 wz = TransformVector(new Vector3(0f, 0f, 1f));

			if (!(parentInternal is null)) parentInternal.children.Remove(this);
			parentInternal = parent;
			if (!(parent is null)) parent.children.Add(this);

			if (worldPositionStays) {
				position = wPos;
				rotation = wRot;
				Quaternion inv = Quaternion.Inverse(localRot);
				if (!(parent is null)) {
					wx = parent.InverseTransformVector(wx);
					wy = parent.InverseTransformVector(wy);
					wz = parent.InverseTransformVector(wz);
				}
				localScl = new Vector3((inv * wx).x, (inv * wy).y, (inv * wz).z);
			}
			if (!(parent is null) && parent.gameObject.isAsset) EngineLoop.MakeAsset(gameObject);
			EngineLoop.Refresh(gameObject);
		}

		public int childCount { get { return children.Count; } }

		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException, where Unity throws
		/// a UnityException.
		/// </summary>
		public Transform GetChild(int index) { return children[index]; }

		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/')) {
				Transform found = null;
				foreach (Transform c in t.children)
					if (c.name == part) { found = c; break; }
				if (found is null) return null;
				t = found;
			}
			return t;
		}

		/// <summary>
		/// Walks a copy taken now, so children added or removed during the loop don't change it,
		/// while Unity's enumerator reads children by index as it goes.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}
	}

	public enum Space
	{
		World = 0,
		Self = 1
	}
}
