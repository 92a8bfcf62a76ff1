// Stand-in for Unity's MeshRenderer (UnityEngine): draws (nothing) the MeshFilter's mesh of its object.
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
		internal override Mesh BoundsMesh()
		{
			MeshFilter f = GetComponent<MeshFilter>();
			return f != null ? f.sharedMesh : null;
		}
	}
}
