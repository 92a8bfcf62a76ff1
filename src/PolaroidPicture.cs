/*
 * Controls a main-menu card. At Start it is placed and scaled for the device aspect. Its rotation
 * toggles among preset angles. It owns a per-instance background mesh colored with a two-color
 * gradient. It also has a tint overlay whose alpha can fade over time using the character loader's
 * ramp curve. Start reads MainMenuManager.Instance, so the card relies on the main menu being
 * loaded. OnDestroy releases the generated mesh and the overlay's material instance.
 */
using System;
using UnityEngine;

public class PolaroidPicture : MonoBehaviour
{
	public MinMaxTransformPosition aspectPositions;
	public Transform aspectMoveTransform;
	public Transform parentTransform;
	public Collider touchCollider;
	public MeshRenderer frameRenderer;
	public MeshRenderer backgroundRenderer;
	public MeshFilter backgroundMeshFilter;
	public MeshRenderer tintOverlayRenderer;
	public float[] toggleRotations = new float[] {-10, 10};
	[NonSerialized] public bool canResizeOnTouch = true;

	private Mesh _backgroundMesh;
	private Color32[] _backgroundMeshColor;
	private int _toggleRotationIndex = 0;
	private Quaternion _initialRotation;
	private bool _hasMaterialInstance = false;
	private float _alpha;
	private bool _fadeOutOverlayTint = false;
	private float _fadeOutStartTime;
	private float _fadeOutTintDuration;
	private MainMenuCharacterLoader _characterLoader;

	void Awake()
	{
		// Captured in Awake, before any toggle rotation is applied, so SetInitialRotation can
		// restore the authored pose.
		_initialRotation = parentTransform.rotation;
	}

	void Start ()
	{
		// The normalized aspect picks a point between the min and max transforms; the scale is
		// then multiplied by the aspect multiplier.
		aspectMoveTransform.position = aspectPositions.GetPosition(SharedGameState.deviceAspectNormalized);
		aspectMoveTransform.localScale *= SharedGameState.deviceAspectMultiplier;
		_characterLoader = MainMenuManager.Instance.characterLoader;
	}

	void Update()
	{
		if (_fadeOutOverlayTint) {
			// Progress is elapsed time divided by duration, clamped to 0..1 and passed through the
			// curve; alpha is 1 minus the curve value. For example, a curve value of 0.3 gives
			// alpha 0.7. The fade keeps reapplying its final value each frame until
			// StopFadeOutTint is called.
			float a = _characterLoader.cardsRampFadeCurve.Evaluate(Mathf.Clamp01((Time.time - _fadeOutStartTime) / _fadeOutTintDuration));
			SetTintOverlay(1 - a);
		}
	}

	public void SetNextToggleRotation()
	{
		// Cycles with wrap-around: with the default two angles the index goes 0, 1, 0, ...
		_toggleRotationIndex = (_toggleRotationIndex+1) % toggleRotations.Length;
	}

	public void SetInitialRotation()
	{
		parentTransform.rotation = _initialRotation;
	}

	public void SetToCurrentToggleRotation()
	{
		// Sets an absolute rotation about the z axis and ignores the captured initial rotation.
		parentTransform.rotation = Quaternion.AngleAxis(toggleRotations[_toggleRotationIndex], Vector3.forward);
	}

	public float GetCurrentRotationAngle()
	{
		return toggleRotations[_toggleRotationIndex];
	}

	public void GenerateBackgroundMesh(Color32 topColor, Color32 bottomColor)
	{
		// The shared mesh is copied only on the first call, so the vertex colors go onto this
		// card's own mesh. Later calls only recolor it.
		if(_backgroundMesh == null) {
			Mesh m = backgroundMeshFilter.sharedMesh;

			_backgroundMesh = new Mesh();
			_backgroundMesh.vertices = m.vertices;
			_backgroundMesh.triangles = m.triangles;
			_backgroundMesh.uv = m.uv;

			// Holds one color per vertex and is reused by every recolor.
			_backgroundMeshColor = new Color32[m.vertices.Length];

			_backgroundMesh.MarkDynamic();
			_backgroundMesh.RecalculateNormals();
			_backgroundMesh.RecalculateBounds();
			_backgroundMesh.Optimize();
			
			backgroundMeshFilter.sharedMesh = _backgroundMesh;
		}
		
		SetBackgroundColor(topColor, bottomColor);
	}

	private void SetBackgroundColor(Color32 topColor, Color32 bottomColor)
	{
		for(int i = 0; i < _backgroundMeshColor.Length; ++i) {
			// The order is messed up on the map + the map is wrong,
			// assign the bottom color to "bad" vertices, aka 3 and 0
			_backgroundMeshColor[i] = i == 0 || i == 3? bottomColor : topColor;
		}
		
		_backgroundMesh.colors32 = _backgroundMeshColor;
	}

	public void StartFadeOutTint(float duration)
	{
		_fadeOutStartTime = Time.time;
		_fadeOutTintDuration = duration;
		_fadeOutOverlayTint = true;
	}

	public void StopFadeOutTint()
	{
		_fadeOutOverlayTint = false;
	}
	
	public void SetTintOverlay(float alpha)
	{
		_alpha = alpha;
		// instantiates a material
		tintOverlayRenderer.material.SetFloat("_Alpha", alpha);
		_hasMaterialInstance = true;
	}
	
	public bool AlphaIsZero()
	{
		// A disabled overlay counts as zero alpha whatever the stored value; AlphaIsOne, by
		// contrast, requires the renderer to be enabled.
		return !tintOverlayRenderer.enabled || Mathf.Approximately(_alpha,0);
	}
	
	public bool AlphaIsOne()
	{
		return tintOverlayRenderer.enabled && Mathf.Approximately(_alpha,1);
	}

	void OnDestroy()
	{
		// The overlay's material and the generated mesh are destroyed only in play mode.
		if(Application.isPlaying)
			if (tintOverlayRenderer != null)
				Destroy(tintOverlayRenderer.material);
		if (Application.isPlaying && _backgroundMesh != null)
		{
			Destroy(_backgroundMesh);
		}
	}
}

[Serializable]
public class MinMaxTransformPosition
{
	public Transform min;
	public Transform max;

	public Vector3 GetPosition(float time)
	{
		// Vector3.Lerp clamps t, so 0 or less gives min, 1 or more gives max, and 0.5 gives the
		// midpoint.
		return Vector3.Lerp(min.position, max.position, time);
	}
}
