// Stand-in for Unity's Material (UnityEngine): a shader and named properties (colours, floats, vectors,
// textures) kept by property id; nothing is drawn. new Material(Material) copies everything, renderQueue too.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		int _renderQueue = -1;
		Dictionary<int, Color> colors = new Dictionary<int, Color>();
		Dictionary<int, float> floats = new Dictionary<int, float>();
		Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
		Dictionary<int, Texture> textures = new Dictionary<int, Texture>();

		/// <summary>
		/// Only the shader's name is kept, as this material's name; the shader itself is not
		/// stored, unlike Unity, whose Material keeps it as its shader.
		/// </summary>
		public Material(Shader shader)
		{
			name = shader != null ? shader.name : "";
		}

		public Material(Material source)
		{
			_renderQueue = source._renderQueue;
			name = source.name;
			colors = new Dictionary<int, Color>(source.colors);
			floats = new Dictionary<int, float>(source.floats);
			vectors = new Dictionary<int, Vector4>(source.vectors);
			textures = new Dictionary<int, Texture>(source.textures);
		}

		// -1 means the shader's queue (2000, Geometry, here).
		public int renderQueue {
			get { return _renderQueue < 0 ? 2000 : _renderQueue; }
			set { _renderQueue = value; }
		}

		public Color color {
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture {
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public void SetColor(int nameID, Color value) { colors[nameID] = value; }
		public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }

		public Color GetColor(int nameID)
		{
			Color c;
			return colors.TryGetValue(nameID, out c) ? c : new Color(0f, 0f, 0f, 0f);
		}

		public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }

		public void SetFloat(int nameID, float value) { floats[nameID] = value; }
		public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }

		public float GetFloat(int nameID)
		{
			float f;
			return floats.TryGetValue(nameID, out f) ? f : 0f;
		}

		public void SetVector(int nameID, Vector4 value) { vectors[nameID] = value; }

		public void SetTexture(int nameID, Texture value) { textures[nameID] = value; }
		public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }

		public Texture GetTexture(int nameID)
		{
			Texture t;
			return textures.TryGetValue(nameID, out t) ? t : null;
		}

		public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
	}
}
