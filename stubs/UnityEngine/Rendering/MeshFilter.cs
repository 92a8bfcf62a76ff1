// Stand-in for Unity's MeshFilter (UnityEngine): sharedMesh, and `mesh`, which on first read copies a shared
// mesh into this filter's own instance (as Unity does); setting `mesh` makes it this filter's own.
using System;

namespace UnityEngine
{
	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		[NonSerialized] Mesh owned;

		public Mesh mesh {
			get {
				if (sharedMesh != null && !ReferenceEquals(owned, sharedMesh)) {
					sharedMesh = sharedMesh.Duplicate();
					owned = sharedMesh;
				}
				return sharedMesh;
			}
			set {
				sharedMesh = value;
				owned = value;
			}
		}
	}
}
