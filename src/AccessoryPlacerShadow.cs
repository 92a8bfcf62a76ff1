using UnityEngine;

// The shadow under an accessory box item: follows the item in x, shrinks as it rises, grows in on Appear.
public class AccessoryPlacerShadow
{
	private const float _appearDuration = 0.25f;

	private Transform _transform;
	private Vector3 _scale;
	private float _appearTime = float.NegativeInfinity;

	public AccessoryPlacerShadow(Transform shadowTransform)
	{
		_transform = shadowTransform;
		_scale = shadowTransform.localScale;
	}

	public void Appear()
	{
		_appearTime = Time.time;
	}

	public void Update(Accessory accessory)
	{
		Vector3 position = _transform.position;
		Vector3 accessoryPosition = accessory.transform.position;
		position.x = accessoryPosition.x;
		_transform.position = position;

		float height = Mathf.Max(0f, accessoryPosition.y - position.y);
		float appear = Mathf.Clamp01((Time.time - _appearTime) / _appearDuration);
		_transform.localScale = _scale * (Mathf.Clamp01(1f - height * 0.5f) * appear);
	}
}
