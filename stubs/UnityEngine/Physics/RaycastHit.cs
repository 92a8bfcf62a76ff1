// Stand-in for Unity's RaycastHit (UnityEngine): what a raycast hit.
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public float distance { get; set; }
	}
}
