// Stand-in for Unity's SkinnedMeshRenderer (UnityEngine): mesh, bones and skinning settings kept as state;
// nothing is skinned or drawn. bounds are the mesh bounds through the renderer's own transform.
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		public Transform[] bones = new Transform[0];
		public SkinQuality quality = SkinQuality.Auto;
		public bool updateWhenOffscreen;

		internal override Mesh BoundsMesh() { return sharedMesh; }
	}

	public enum SkinQuality
	{
		Auto = 0,
		Bone1 = 1,
		Bone2 = 2,
		Bone4 = 4
	}
}
