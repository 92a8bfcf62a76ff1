using UnityEngine;

// A list of meshes (photo backgrounds), for one app content type.
public class MeshListContent : AppContent
{
	public Mesh[] meshes;
}
