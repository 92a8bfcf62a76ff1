// Stand-in for Unity's Renderer (UnityEngine), kept as state, nothing drawn. `material` makes this renderer's
// own copy of the shared material on first read (named "<name> (Instance)") and returns that copy afterwards;
// `materials` does so for every slot. bounds is the world AABB of the mesh bounds through the transform.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public bool receiveShadows = true;
		public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
		Material[] mats = new Material[0];
		[NonSerialized] Material[] owned = new Material[0];   // the copies this renderer made
		[NonSerialized] MaterialPropertyBlock block;

		public Material sharedMaterial {
			get { return mats.Length > 0 ? mats[0] : null; }
			set { SetSlot(0, value); }
		}

		public Material[] sharedMaterials {
			get { return (Material[])mats.Clone(); }
			set {
				mats = (Material[])value.Clone();
				owned = new Material[mats.Length];
			}
		}

		public Material material {
			get { return Instance(0); }
			set { SetSlot(0, value); }
		}

		public Material[] materials {
			get {
				Material[] r = new Material[mats.Length];
				for (int i = 0; i < r.Length; i++) r[i] = Instance(i);
				return r;
			}
			set { sharedMaterials = value; }
		}

		Material Instance(int i)
		{
			if (i >= mats.Length || mats[i] == null) return null;
			if (owned.Length != mats.Length) Array.Resize(ref owned, mats.Length);
			if (!ReferenceEquals(owned[i], mats[i])) {
				Material copy = new Material(mats[i]);
				copy.name = mats[i].name + " (Instance)";
				mats[i] = copy;
				owned[i] = copy;
			}
			return mats[i];
		}

		void SetSlot(int i, Material m)
		{
			if (mats.Length <= i) Array.Resize(ref mats, i + 1);
			mats[i] = m;
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			block = new MaterialPropertyBlock();
			foreach (var kv in properties.colors) block.colors[kv.Key] = kv.Value;
		}

		public void GetPropertyBlock(MaterialPropertyBlock dest)
		{
			dest.Clear();
			if (block != null) foreach (var kv in block.colors) dest.colors[kv.Key] = kv.Value;
		}

		public Bounds bounds {
			get {
				Mesh mesh = BoundsMesh();
				if (mesh == null) return new Bounds(transform.position, Vector3.zero);
				Bounds local = mesh.bounds;
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 c = local.center, e = local.extents;
				Bounds b = new Bounds(m.MultiplyPoint3x4(c), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(m.MultiplyPoint3x4(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return b;
			}
		}

		internal virtual Mesh BoundsMesh() { return null; }
	}
}
