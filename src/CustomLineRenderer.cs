// One hair strand's line points and its slice of the HairRenderer's shared mesh arrays.
// Slice: vertex pair indexOffset + j*2 (+1) is the left/right side of point j, j < vertexCount.
// colors: rgb colour, alpha = 255*(1-wet); the root pair is overridden by rootColors[rootColorIndexOffset] on upload.
// uv2.x: atlas column of the curl frame (frame/256, braid row + hairTypeVarietyUVOffset) or of the stubble
// frame (stubbleTypeUVOffset + frame*8/256); uv2.y: j/vertexCount scaled by the shadow and the highlight channel.
// A hidden strand has a zero width multiplier, so RasterizeHair rebuilds it as a zero-width ribbon.
using UnityEngine;

public class CustomLineRenderer : MonoBehaviour
{
	const float curlFramesInAtlas = 256f;
	const float stubbleFrameSize = 8 / 256f;

	public HairRenderer hairRenderer;
	public int indexOffset;
	public int rootColorIndexOffset;
	public CustomLineVertex[] points = NewPoints();
	public int vertexCount = SharedGameState.numberOfPointsPerHair;

	public float width;
	public bool isInvisible;

	public float hairHighlightChannelFactor = 1f;
	public float stubbleTypeUVOffset;
	public float hairTypeVarietyUVOffset;
	public float animateSinusoidalGrowFactor;
	public float randomWidthGrow01;

	private float _widthMultiplier = 1f;
	private float _frameU;
	private float _shadow = 1f;
	private Color32[] _pointColors;

	public float widthMultiplier
	{
		get { return isInvisible ? 0f : _widthMultiplier; }
	}

	void Awake()
	{
		randomWidthGrow01 = Random.Range(0f, 1f);
	}

	static CustomLineVertex[] NewPoints()
	{
		var newPoints = new CustomLineVertex[SharedGameState.numberOfPointsPerHair];
		for (int i = 0; i < newPoints.Length; i++)
		{
			newPoints[i].color = new Color32(255, 255, 255, 255);
		}
		return newPoints;
	}

	public void SetWidthMultiplier(float multiplier)
	{
		_widthMultiplier = multiplier;
	}

	public float GetWidthMultiplierWithMinMaxWidthOf(float multiplier, float minWidth, float maxWidth)
	{
		if (width <= 0f)
		{
			return multiplier;
		}
		return Mathf.Clamp(width * multiplier, minWidth, maxWidth) / width;
	}

	public void SetCurlFrame(int frame)
	{
		_frameU = frame / curlFramesInAtlas;
		if (frame >= 128 && frame < 192)
		{
			_frameU += hairTypeVarietyUVOffset;
		}
		WriteUvs2();
	}

	public void SetShavedFrame(int frame)
	{
		_frameU = stubbleTypeUVOffset + Mathf.Clamp(frame, 0, 7) * stubbleFrameSize;
		WriteUvs2();
	}

	public void UpdateShadow(float percentage)
	{
		_shadow = Mathf.Clamp01(percentage);
		WriteUvs2();
	}

	void WriteUvs2()
	{
		if (hairRenderer == null || hairRenderer.uvs2 == null)
		{
			return;
		}

		Vector2[] uvs2 = hairRenderer.uvs2;
		for (int j = 0; j < vertexCount; j++)
		{
			var uv = new Vector2(_frameU, j / (float)vertexCount * _shadow * hairHighlightChannelFactor);
			uvs2[indexOffset + j * 2] = uv;
			uvs2[indexOffset + j * 2 + 1] = uv;
		}
		hairRenderer.SetDirtyUvs();
	}

	public void SetRootColor(Color32 color)
	{
		hairRenderer.rootColors[rootColorIndexOffset] = color;
		hairRenderer.SetDirtyColors();
	}

	public void HideVerts(int z)
	{
		Vector3[] vertices = hairRenderer.vertices;
		if (vertices == null)
		{
			return;
		}

		for (int i = 0; i < vertexCount * 2; i++)
		{
			vertices[indexOffset + i] = new Vector3(0f, 0f, z);
		}
		hairRenderer.SetDirtyVertices();
	}

	// The strand was cut at percentage of its points: the kept part's colours stretch over the whole strand.
	public void RemapColorDueToCutAtPercentage(float percentage)
	{
		Color32[] colors = hairRenderer.colors;
		Color32[] source = PointColors(colors, indexOffset);
		for (int j = 0; j < vertexCount; j++)
		{
			WritePair(colors, j, Sample(source, j / (vertexCount - 1f) * percentage), 1f);
		}
		hairRenderer.SetDirtyColors();
	}

	// Moves the colours toward the natural ones (original mesh colours, or the points' colours when null)
	// of a strand at percentage of its original length.
	public void RemapColorGrowthAtPercentage(float percentage, Color32[] original, float lerp)
	{
		Color32[] source = original != null && original.Length >= vertexCount * 2 ? PointColors(original, 0) : PointColors(null, 0);
		Color32[] colors = hairRenderer.colors;
		for (int j = 0; j < vertexCount; j++)
		{
			WritePair(colors, j, Sample(source, j / (vertexCount - 1f) * percentage), lerp);
		}
		hairRenderer.SetDirtyColors();
	}

	Color32[] PointColors(Color32[] pairColors, int offset)
	{
		if (_pointColors == null || _pointColors.Length != vertexCount)
		{
			_pointColors = new Color32[vertexCount];
		}
		for (int j = 0; j < vertexCount; j++)
		{
			_pointColors[j] = pairColors == null ? points[j].color : pairColors[offset + j * 2];
		}
		return _pointColors;
	}

	static Color32 Sample(Color32[] pointColors, float t)
	{
		float f = Mathf.Clamp01(t) * (pointColors.Length - 1);
		int i = Mathf.Min((int)f, pointColors.Length - 2);
		return Color32.Lerp(pointColors[i], pointColors[i + 1], f - i);
	}

	void WritePair(Color32[] colors, int j, Color32 target, float lerp)
	{
		int index = indexOffset + j * 2;
		Color32 color = Color32.Lerp(colors[index], target, lerp);
		color.a = colors[index].a;
		colors[index] = color;
		colors[index + 1] = color;
	}
}
