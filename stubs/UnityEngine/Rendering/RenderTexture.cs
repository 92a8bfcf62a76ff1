// Stand-in for Unity's RenderTexture (UnityEngine): a size and the static active target. Nothing renders, so
// reading one (Texture2D.ReadPixels) gives transparent black.
using System.Collections.Generic;

namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		public int depth;

		public RenderTexture(int width, int height, int depth)
		{
			w = width;
			h = height;
			this.depth = depth;
		}

		public static RenderTexture active { get; set; }

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0)
		{
			return new RenderTexture(width, height, depthBuffer);
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
			if (active == temp) active = null;
		}
	}
}
