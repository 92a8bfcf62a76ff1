// Stand-in for Unity's TrailRenderer (UnityEngine): state only; no trail is recorded or drawn.
namespace UnityEngine
{
	public class TrailRenderer : Renderer
	{
		public float time = 5f;

		public void Clear() { }
	}
}
