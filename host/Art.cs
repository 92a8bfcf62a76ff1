using System.Reflection;
using UnityEngine;

/// <summary>
/// Placeholder art for the host's scenes: blank meshes and materials, clips with names and
/// lengths, sound clips of set lengths and linear curves. Nothing here is drawn or heard.
/// </summary>
public static class Art
{
	public static GameObject Child(Transform parent, string name, Vector3 localPosition)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.SetParent(parent, false);
		}
		go.transform.localPosition = localPosition;
		return go;
	}

	public static T Child<T>(Transform parent, string name, Vector3 localPosition) where T : Component
	{
		return Child(parent, name, localPosition).AddComponent<T>();
	}

	/// <summary>A prefab: an asset that gets no messages and is only used through Instantiate.</summary>
	public static T Prefab<T>(T prefab) where T : Component
	{
		EngineLoop.MakeAsset(prefab.gameObject);
		return prefab;
	}

	public static Mesh Quad(string name)
	{
		Mesh mesh = new Mesh();
		mesh.name = name;
		mesh.vertices = new Vector3[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, 0.5f, 0), new Vector3(0.5f, -0.5f, 0) };
		mesh.uv = new Vector2[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };
		mesh.colors32 = new Color32[] { new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 255) };
		mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		return mesh;
	}

	public static Material Material(string name, Color color)
	{
		Material material = new Material(Shader.Find("Unlit/Color"));
		material.name = name;
		material.color = color;
		material.mainTexture = Texture(name, 4, 4);
		return material;
	}

	public static Texture2D Texture(string name, int width, int height)
	{
		Texture2D texture = new Texture2D(width, height);
		texture.name = name;
		return texture;
	}

	/// <summary>A blank quad with a renderer of its own material.</summary>
	public static MeshRenderer Renderer(GameObject go, Color color)
	{
		go.AddComponent<MeshFilter>().sharedMesh = Quad(go.name);
		MeshRenderer renderer = go.AddComponent<MeshRenderer>();
		renderer.sharedMaterial = Material(go.name, color);
		return renderer;
	}

	/// <summary>A quad with a box collider of the given size, on the given layer.</summary>
	public static BoxCollider Box(Transform parent, string name, Vector3 localPosition, Vector3 size, int layer = 0)
	{
		GameObject go = Child(parent, name, localPosition);
		go.layer = layer;
		Renderer(go, Color.white);
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		return box;
	}

	public static AnimationClip Clip(string name, float length, WrapMode wrapMode = WrapMode.Once)
	{
		AnimationClip clip = new AnimationClip();
		clip.name = name;
		clip.wrapMode = wrapMode;
		clip.length = length;
		return clip;
	}

	/// <summary>A legacy Animation holding the clips under their names, none playing.</summary>
	public static Animation Animation(GameObject go, params AnimationClip[] clips)
	{
		Animation animation = go.AddComponent<Animation>();
		animation.playAutomatically = false;
		foreach (AnimationClip clip in clips)
		{
			animation.AddClip(clip, clip.name);
		}
		return animation;
	}

	public static AudioClip Sound(string name, float length)
	{
		return AudioClip.Create(name, (int)(length * 44100), 1, 44100, false);
	}

	public static SAEffect Effect(string name, float length = 0.4f)
	{
		SAEffect effect = ScriptableObject.CreateInstance<SAEffect>();
		effect.name = name;
		effect.Clips = new AudioClip[] { Sound(name, length) };
		return effect;
	}

	public static SALoop Loop(string name, float length = 1f)
	{
		SALoop loop = ScriptableObject.CreateInstance<SALoop>();
		loop.name = name;
		loop.Clips = new AudioClip[] { Sound(name, length) };
		return loop;
	}

	public static AnimationCurve Linear(float startValue = 0f, float endValue = 1f, float duration = 1f)
	{
		return AnimationCurve.Linear(0f, startValue, duration, endValue);
	}

	public static Gradient Gradient(Color root, Color tip)
	{
		Gradient gradient = new Gradient();
		gradient.SetKeys(new GradientColorKey[] { new GradientColorKey(root, 0f), new GradientColorKey(tip, 1f) },
			new GradientAlphaKey[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
		return gradient;
	}

	/// <summary>Gives every public AnimationCurve field of the object that has no keys a linear 0..1 curve over 1 s.</summary>
	public static T LinearCurves<T>(T target)
	{
		foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (field.FieldType == typeof(AnimationCurve))
			{
				AnimationCurve curve = (AnimationCurve)field.GetValue(target);
				if (curve == null || curve.length == 0)
				{
					field.SetValue(target, Linear());
				}
			}
		}
		return target;
	}
}
