// Stand-in for Unity's Texture (UnityEngine): the base of Texture2D and RenderTexture, with a pixel size.
namespace UnityEngine
{
	public class Texture : Object
	{
		internal int w, h;

		public int width { get { return w; } }
		public int height { get { return h; } }
	}
}
