using System;
using UnityEngine;

// An item from an accessory box: dragged by AccessoryManager, attached to a strand or the body by
// CharacterAccessories. No Unity messages here: ClothAccessory declares its own Start/LateUpdate/OnDestroy.
public class Accessory : MonoBehaviour
{
	public AccessoryType accessoryType;
	// Which AccessoryManager.accessorySounds entry plays for this item.
	public AccessoryType accessorySoundType;
	public Collider collider;
	// How many copies the box hands out while the item keeps being placed.
	public int itemsToSpawnWhilePlacing = 1;

	[NonSerialized]
	public float itemsToSpawnLeft;
	[NonSerialized]
	public Accessory accessoryPrefab;
	[NonSerialized]
	public bool insideBox;
	[NonSerialized]
	public bool placed;
	[NonSerialized]
	public bool validDrag;
	[NonSerialized]
	public bool falling;
	[NonSerialized]
	public Vector3 startingScale;
	[NonSerialized]
	public Vector3 startingPosition;

	// Attachment: a strand and its line point, or (hairObjectToFollow null) the parent transform.
	[NonSerialized]
	public Hair hairObjectToFollow;
	[NonSerialized]
	public int pointIndex;
	/// <summary>
	/// For a strand this is in the line's local space, relative to points[pointIndex], so the item
	/// moves with the point. For the body it is in the body collider's local space.
	/// </summary>
	[NonSerialized]
	public Vector3 positionOffset;
	[NonSerialized]
	public float angle;

	/// <summary>
	/// Called by AccessoryManager.TryAttach once the item is attached or, for a cloth, worn.
	/// Overrides should call the base so that placed is set.
	/// </summary>
	public virtual void OnAccessoryAttached()
	{
		placed = true;
	}

	/// <summary>
	/// Called every frame of a finger drag, after the item's position, scale and rotation have been
	/// updated.
	/// </summary>
	public virtual void OnAccessoryDrag()
	{
	}

	/// <summary>
	/// False skips the second-finger pinch, so the item keeps its angle and drag scale.
	/// </summary>
	public virtual bool SupportsMultiTouchScaleRotation()
	{
		return true;
	}

	public virtual bool SupportsLayering()
	{
		return true;
	}
}
