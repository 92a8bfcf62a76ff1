// Stand-in for Unity's Camera (UnityEngine): perspective or orthographic projection over the whole screen (or
// the target texture), used alike by every screen/viewport/world conversion. Screen pixels have a bottom-left
// origin; z is the distance from the camera along its forward. The camera's transform scale is ignored.
// Render draws nothing.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float depth;
		public int cullingMask = -1;
		public int eventMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public RenderTexture targetTexture;
		float _aspect = -1f;

		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main {
			get {
				foreach (Camera c in FindObjectsOfType<Camera>())
					if (c.enabled && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		public float aspect {
			get { return _aspect > 0f ? _aspect : PixelWidth() / PixelHeight(); }
			set { _aspect = value; }
		}

		public void Render() { }

		float PixelWidth() { return targetTexture != null ? targetTexture.width : Screen.width; }
		float PixelHeight() { return targetTexture != null ? targetTexture.height : Screen.height; }

		// Half extents of the view at distance z, in camera space.
		void HalfView(float z, out float hx, out float hy)
		{
			hy = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			hx = hy * aspect;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float hx, hy;
			HalfView(v.z, out hx, out hy);
			return new Vector3((v.x / hx + 1f) * 0.5f * PixelWidth(), (v.y / hy + 1f) * 0.5f * PixelHeight(), v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float hx, hy;
			HalfView(position.z, out hx, out hy);
			Vector3 v = new Vector3((position.x / PixelWidth() * 2f - 1f) * hx, (position.y / PixelHeight() * 2f - 1f) * hy, position.z);
			return transform.position + transform.rotation * v;
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			return ScreenToWorldPoint(new Vector3(position.x * PixelWidth(), position.y * PixelHeight(), position.z));
		}

		// Starts on the near plane; perspective rays leave the camera position, orthographic ones go forward.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 start = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 dir = orthographic ? transform.forward : start - transform.position;
			return new Ray(start, dir);
		}
	}

	public enum CameraClearFlags
	{
		Skybox = 1,
		Depth = 3
	}
}
