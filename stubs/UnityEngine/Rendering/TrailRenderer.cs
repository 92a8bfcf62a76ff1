// Stand-in for Unity's TrailRenderer (UnityEngine): no trail is recorded or drawn.
namespace UnityEngine
{
	public class TrailRenderer : Renderer
	{
		public void Clear() { }
	}
}
