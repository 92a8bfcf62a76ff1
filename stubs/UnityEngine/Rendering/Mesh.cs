// Stand-in for Unity's Mesh (UnityEngine): vertex data kept as arrays (copied in and out, like Unity),
// triangles per sub-mesh checked against the vertex count, bounds and normals recalculated for real.
// Optimize and OptimizeIndexBuffers keep the vertex order (nothing is drawn); MarkDynamic does nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];
		Vector3[] _normals = new Vector3[0];
		Color32[] _colors = new Color32[0];
		Vector2[] _uv = new Vector2[0];
		Vector2[] _uv2 = new Vector2[0];
		BoneWeight[] _boneWeights = new BoneWeight[0];
		Matrix4x4[] _bindposes = new Matrix4x4[0];
		int[][] _subMeshes = new int[][] { new int[0] };
		Bounds _bounds;

		public Mesh() { }

		public Vector3[] vertices {
			get { return (Vector3[])_vertices.Clone(); }
			set { _vertices = Copy(value); }
		}

		public Color32[] colors32 {
			get { return (Color32[])_colors.Clone(); }
			set { _colors = Copy(value); }
		}

		public Vector2[] uv {
			get { return (Vector2[])_uv.Clone(); }
			set { _uv = Copy(value); }
		}

		public Vector2[] uv2 {
			get { return (Vector2[])_uv2.Clone(); }
			set { _uv2 = Copy(value); }
		}

		public BoneWeight[] boneWeights {
			get { return (BoneWeight[])_boneWeights.Clone(); }
			set { _boneWeights = Copy(value); }
		}

		public Matrix4x4[] bindposes {
			get { return (Matrix4x4[])_bindposes.Clone(); }
			set { _bindposes = Copy(value); }
		}

		// All sub-meshes, one after the other; setting makes one sub-mesh.
		public int[] triangles {
			get {
				List<int> all = new List<int>();
				foreach (int[] s in _subMeshes) all.AddRange(s);
				return all.ToArray();
			}
			set {
				if (!Valid(value)) return;
				_subMeshes = new int[][] { Copy(value) };
				RecalculateBounds();
			}
		}

		public void SetTriangles(List<int> triangles, int submesh) { SetSubMesh(triangles.ToArray(), submesh); }

		void SetSubMesh(int[] tris, int submesh)
		{
			// Nothing here raises the sub-mesh count above one, so only index 0 passes, while
			// Unity's subMeshCount setter can add more.
			if (submesh < 0 || submesh >= _subMeshes.Length) {
				Debug.LogError("Failed setting triangles. Submesh index is out of bounds.");
				return;
			}
			if (!Valid(tris)) return;
			_subMeshes[submesh] = tris;
			RecalculateBounds();
		}

		bool Valid(int[] tris)
		{
			if (tris.Length % 3 != 0) {
				Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
				return false;
			}
			foreach (int i in tris)
				if (i < 0 || i >= _vertices.Length) {
					Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
					return false;
				}
			return true;
		}

		public Bounds bounds {
			get { return _bounds; }
			set { _bounds = value; }
		}

		public void RecalculateBounds()
		{
			if (_vertices.Length == 0) {
				_bounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(_vertices[0], Vector3.zero);
			foreach (Vector3 v in _vertices) b.Encapsulate(v);
			_bounds = b;
		}

		// Area-weighted face normals summed per vertex.
		public void RecalculateNormals()
		{
			// There is no normals property here, unlike Unity, so these results can't be read back
			// and only Duplicate carries them on.
			Vector3[] n = new Vector3[_vertices.Length];
			foreach (int[] s in _subMeshes)
				for (int i = 0; i + 2 < s.Length; i += 3) {
					Vector3 f = Vector3.Cross(_vertices[s[i + 1]] - _vertices[s[i]], _vertices[s[i + 2]] - _vertices[s[i]]);
					n[s[i]] += f;
					n[s[i + 1]] += f;
					n[s[i + 2]] += f;
				}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			_normals = n;
		}

		public void MarkDynamic() { }

		public void Optimize() { }

		public void OptimizeIndexBuffers() { }

		internal Mesh Duplicate()
		{
			Mesh m = new Mesh();
			m.name = name + " Instance";
			m._vertices = _vertices;
			m._normals = _normals;
			m._colors = _colors;
			m._uv = _uv;
			m._uv2 = _uv2;
			m._boneWeights = _boneWeights;
			m._bindposes = _bindposes;
			m._subMeshes = (int[][])_subMeshes.Clone();
			m._bounds = _bounds;
			return m;
		}

		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }
	}

	public struct BoneWeight
	{
		public float weight0, weight1, weight2, weight3;
		public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
	}
}
