/*
 * Fakes a ground shadow under a tool. Each LateUpdate it measures the combined bounds of every
 * MeshRenderer under toolBase, then moves, stretches and fades this object relative to the pose
 * recorded in Start.
 */
using UnityEngine;

public class ToolGUIShadow : MonoBehaviour {
	#region Variables and properties
	public Transform toolBase;
	MeshRenderer[] _rendererToFollow;
	
	Material _material = null;
	int _alphaID;

	float _originalBoundsY = 0f;
	Vector3 _originalPos, _originalCastingSize, _originalScale;
	#endregion
	
	#region Initialization
	void Start() {
		_alphaID = Shader.PropertyToID("_Alpha");
		_material = GetComponent<Renderer>().material;

		_rendererToFollow = toolBase.gameObject.GetComponentsInChildren<MeshRenderer>();

		_originalPos = transform.position;
		_originalScale = transform.localScale;

		Bounds combinedBounds = GetCombinedBounds();
		_originalBoundsY = combinedBounds.center.y;
		_originalCastingSize = combinedBounds.size;
		// Stores scale per unit of bounds size, so a later bounds size converts straight to a
		// scale; e.g. scale 2 over size 4 gives 0.5.
		_originalCastingSize.x = _originalScale.x / _originalCastingSize.x;
		_originalCastingSize.y = _originalScale.y / _originalCastingSize.y;
		_originalCastingSize.z = _originalScale.z / _originalCastingSize.z;

		
	}
	#endregion
	
	#region Update
	void LateUpdate() {
		Bounds combinedBounds = GetCombinedBounds();

		Vector3 pos = combinedBounds.center;
		// Only a rise above the start height counts. The clamp applies before the divide, so this
		// can reach 10, but the Lerps clamp it, so the effect is full at a 0.1 rise; e.g. a 0.05
		// rise gives 0.5.
		float progress = Mathf.Clamp01(pos.y - _originalBoundsY) / .1f;

		pos.y = _originalPos.y;
		// The shadow keeps its start height and moves halfway toward the tool's centre.
		transform.position = Vector3.Lerp(_originalPos, pos, .5f);

		Vector3 scale = Vector3.Scale(_originalCastingSize, combinedBounds.size * Mathf.Lerp(1f, 0.8f, progress));
		scale.y = _originalScale.y;
		// Never narrower than 70% of the start width and depth.
		scale.x = Mathf.Max(scale.x, _originalScale.x * .7f);
		scale.z = Mathf.Max(scale.z, _originalScale.z * .7f);
		transform.localScale = scale;
		
		_material.SetFloat(_alphaID, Mathf.Lerp(1, .6f, progress));
	}
	#endregion

	Bounds GetCombinedBounds() {
		Bounds combinedBounds = _rendererToFollow[0].bounds;
		for(int i = 1; i < _rendererToFollow.Length; i++) {
			combinedBounds.Encapsulate(_rendererToFollow[i].bounds);
		}
		return combinedBounds;
	}

	void OnDestroy(){
		// Renderer.material gave this object its own material copy in Start, which is destroyed
		// here.
		Destroy(_material);
	}
}
