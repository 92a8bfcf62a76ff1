/*
 * Moves one dragged accessory at a time with a finger it receives from SimplyTouch at accessory
 * priority. On release the accessory is attached to a strand point or the body collider, kept as
 * the dragged item if it is a cloth that was put on, or else dropped into a falling list.
 * StartPlacing opens a drag and ends any earlier one first. OnTouch moves the accessory on each
 * touch update and ends the drag once the finger is neither pressed nor held. Falling accessories
 * are kept in two parallel lists, one for the items and one for their start times, which Update
 * walks and FreeAccessory trims before destroying the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Accessories on the move: the dragged one follows the finger (a second finger scales and turns it),
// and on release it is attached to the nearest strand or the body, worn (cloths), or falls away and is freed.
public class AccessoryManager : MonoBehaviour
{
	[Serializable]
	public class AccessorySound
	{
		public AccessoryType soundType;
		public SAEffect inSound;
		public SAEffect outSound;
	}

	/// <summary>
	/// Set in Awake and cleared in OnDestroy only while it still points at this manager, so a newer
	/// manager is not unset.
	/// </summary>
	public static AccessoryManager Instance;

	// z step between layered accessories, and the accessory plane's z offset from the character.
	public float perAccessoryZ = -0.01f;
	public float accessoriesPlaneZOffset = -0.3f;
	// Farthest a drop may be from a strand's line point to attach to it.
	public float hairAttachDistance = 0.15f;
	public float fallGravity = 9.8f;
	public float fallDuration = 1.5f;
	public AccessorySound[] accessorySounds = new AccessorySound[0];

	private AccessoryDragging _dragging;
	private STTouch _touch;
	private STTouch _scaleTouch;
	private float _dragScale;
	private float _pinchStartDistance;
	private float _pinchStartAngle;
	private float _pinchStartScale;
	private float _pinchStartAccessoryAngle;
	/// <summary>
	/// _falling and _fallStartTimes stay index-aligned: every add and removal touches both at the
	/// same index.
	/// </summary>
	private List<Accessory> _falling = new List<Accessory>();
	private List<float> _fallStartTimes = new List<float>();

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		if (SimplyTouch.Instance != null)
		{
			SimplyTouch.Instance.AddTouchDelegate(OnTouch, STTouchPriority.accessory);
		}
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
		if (SimplyTouch.Instance != null)
		{
			SimplyTouch.Instance.RemoveTouchDelegate(OnTouch);
		}
	}

	public Accessory InstantiateAccessory(Accessory prefab)
	{
		Accessory accessory = Instantiate(prefab);
		accessory.accessoryPrefab = prefab;
		return accessory;
	}

	public bool IsDraggingAccessory()
	{
		return _dragging != null;
	}

	public AccessoryDragging StartPlacing(Accessory accessory, STTouch touch)
	{
		// A new drag while one is live ends the old one through ReleaseDraggedAccessory, so the
		// old one falls instead of staying where the finger left it.
		if (_dragging != null)
		{
			ReleaseDraggedAccessory(_dragging.draggedAccessory);
		}

		_dragging = new AccessoryDragging(accessory);
		_touch = touch;
		_scaleTouch = null;
		_dragScale = 1f;
		accessory.placed = false;
		accessory.falling = false;
		accessory.validDrag = true;
		accessory.angle = 0f;
		return _dragging;
	}

	// Ends the drag without attaching: the accessory falls away.
	public void ReleaseDraggedAccessory(Accessory accessory)
	{
		// Only the accessory of the current drag is released; any other accessory is ignored.
		if (_dragging != null && _dragging.draggedAccessory == accessory)
		{
			EndDrag(null);
		}
	}

	public void FreeAccessory(Accessory accessory)
	{
		int i = _falling.IndexOf(accessory);
		if (i >= 0)
		{
			_falling.RemoveAt(i);
			_fallStartTimes.RemoveAt(i);
		}
		if (_dragging != null && _dragging.draggedAccessory == accessory)
		{
			// Nulling draggedAccessory before dropping _dragging also clears it for whoever holds
			// the AccessoryDragging returned by StartPlacing.
			_dragging.draggedAccessory = null;
			_dragging = null;
		}
		Destroy(accessory.gameObject);
	}

	public void Fall(Accessory accessory)
	{
		accessory.transform.parent = null;
		accessory.falling = true;
		_falling.Add(accessory);
		_fallStartTimes.Add(Time.time);
	}

	public void PlayAccessorySound(AccessoryType soundType, AccessorySoundEventType eventType)
	{
		for (int i = 0; i < accessorySounds.Length; i++)
		{
			if (accessorySounds[i].soundType == soundType)
			{
				SAEffect effect = eventType == AccessorySoundEventType.In ? accessorySounds[i].inSound : accessorySounds[i].outSound;
				AudioManager.PlayEffect(effect, 0f, -1f, -1f);
				return;
			}
		}
	}

	private void Update()
	{
		// Walks backwards so that RemoveAt and FreeAccessory inside the loop do not skip entries.
		for (int i = _falling.Count - 1; i >= 0; i--)
		{
			Accessory accessory = _falling[i];
			float fallTime = Time.time - _fallStartTimes[i];
			// Unity objects destroyed elsewhere compare equal to null, so they are removed from
			// both lists here.
			if (accessory == null)
			{
				_falling.RemoveAt(i);
				_fallStartTimes.RemoveAt(i);
			}
			else if (fallTime > fallDuration)
			{
				FreeAccessory(accessory);
			}
			else
			{
				// The step grows with elapsed time: with gravity 9.8, t 0.5 s and dt 0.02, the
				// accessory drops 0.098 units this frame.
				accessory.transform.position += Vector3.down * (fallGravity * fallTime * Time.deltaTime);
			}
		}
	}

	private void OnTouch(List<STTouch> touches)
	{
		if (_dragging == null || _touch == null)
		{
			return;
		}

		Accessory accessory = _dragging.draggedAccessory;
		// Any state other than Press or Hold ends the drag with the finger's ray, which makes it a
		// drop attempt.
		if (_touch.State != STTouchState.Press && _touch.State != STTouchState.Hold)
		{
			EndDrag(_touch.ToRay());
			return;
		}

		_touch.Used = true;
		if (accessory.SupportsMultiTouchScaleRotation())
		{
			UpdateScaleRotation(accessory, touches);
		}

		Transform accessoryTransform = accessory.transform;
		// Position snaps to the finger every frame, while scale and rotation ease toward their
		// targets at 10 and 15 times deltaTime.
		accessoryTransform.position = _touch.ScreenPositionAtZ(DragZ());
		accessoryTransform.localScale = Vector3.Lerp(accessoryTransform.localScale, accessory.startingScale * _dragScale, Time.deltaTime * 10f);
		accessoryTransform.rotation = Quaternion.Slerp(accessoryTransform.rotation, Quaternion.Euler(0f, 0f, accessory.angle), Time.deltaTime * 15f);
		accessory.OnAccessoryDrag();
	}

	private void UpdateScaleRotation(Accessory accessory, List<STTouch> touches)
	{
		if (_scaleTouch != null && _scaleTouch.State != STTouchState.Press && _scaleTouch.State != STTouchState.Hold)
		{
			_scaleTouch = null;
		}

		// The first other unused touch that has just pressed becomes the pinch finger. Its offset
		// from the drag finger, that offset's angle in degrees, the current scale and the
		// accessory angle are all recorded as the pinch baseline.
		for (int i = 0; _scaleTouch == null && i < touches.Count; i++)
		{
			STTouch touch = touches[i];
			if (touch != _touch && !touch.Used && touch.State == STTouchState.Press)
			{
				_scaleTouch = touch;
				Vector2 startDelta = _scaleTouch.Position - _touch.Position;
				_pinchStartDistance = startDelta.magnitude;
				_pinchStartAngle = Mathf.Atan2(startDelta.y, startDelta.x) * 180f / Mathf.PI;
				_pinchStartScale = _dragScale;
				_pinchStartAccessoryAngle = accessory.angle;
			}
		}
		if (_scaleTouch == null)
		{
			return;
		}

		_scaleTouch.Used = true;
		Vector2 delta = _scaleTouch.Position - _touch.Position;
		// Skipped when both fingers started on one point, which avoids a divide by zero. Example:
		// start distance 100 px, now 150, start scale 1 gives 1.5, kept within 0.5..2.
		if (_pinchStartDistance > 0f)
		{
			_dragScale = Mathf.Clamp(_pinchStartScale * delta.magnitude / _pinchStartDistance, 0.5f, 2f);
		}
		// Turns the accessory by the change in the fingers' direction: if the baseline angle was
		// 0° and it is now 90°, the accessory angle grows by 90.
		accessory.angle = _pinchStartAccessoryAngle + Mathf.Atan2(delta.y, delta.x) * 180f / Mathf.PI - _pinchStartAngle;
	}

	private float DragZ()
	{
		Character character = Game.Instance.characterManager.characterInstance;
		// Example: character z 0, offset -0.3, step -0.01 and three top layers give -0.3 - 0.04 =
		// -0.34. The +1 places the dragged item one step past every layered one.
		return character.transform.position.z + accessoriesPlaneZOffset + perAccessoryZ * (character.layeredRenderer.GetTopLayerCount() + 1);
	}

	// dropRay null: released by the game, not dropped by the finger.
	// A cloth put on stays the dragged accessory, without a finger, until it has flown onto the body and is freed.
	private void EndDrag(Ray? dropRay)
	{
		Accessory accessory = _dragging.draggedAccessory;
		_touch = null;
		_scaleTouch = null;
		accessory.validDrag = false;

		// A null ray (a release by the game) never tries to attach, so the accessory falls.
		bool attached = dropRay != null && TryAttach(accessory, dropRay.Value);
		if (attached && accessory is ClothAccessory)
		{
			// Returning here leaves _dragging set, so IsDraggingAccessory stays true until
			// FreeAccessory or another StartPlacing ends it.
			return;
		}
		_dragging.draggedAccessory = null;
		_dragging = null;
		if (!attached)
		{
			Fall(accessory);
		}
	}

	private bool TryAttach(Accessory accessory, Ray dropRay)
	{
		// With no Game or character, attaching fails and the accessory falls.
		Character character = Game.Instance != null ? Game.Instance.characterManager.characterInstance : null;
		if (character == null)
		{
			return false;
		}

		ClothAccessory cloth = accessory as ClothAccessory;
		if (cloth != null)
		{
			// A cloth only needs the droppable-area check and gets no strand or body offset.
			if (!character.characterClothes.ClothOverDroppableArea(cloth))
			{
				return false;
			}
			cloth.OnAccessoryAttached();
			return true;
		}

		CharacterAccessories characterAccessories = character.characterAccessories;
		Vector3 position = accessory.transform.position;
		Hair hair;
		int point;
		RaycastHit hit;
		// A strand within hairAttachDistance takes priority. The body is tried only when no strand
		// is close enough, and only if the drop ray hits its collider within 100 units.
		if (FindNearestHairPoint(character, position, out hair, out point))
		{
			CustomLineRenderer line = hair.customLineRenderer;
			// The offset is in the strand's local space, relative to the chosen line point, so the
			// accessory can follow that point as the strand moves.
			Vector3 offset = line.transform.InverseTransformPoint(position) - line.points[point].position;
			characterAccessories.AttachToHair(accessory, hair, point, offset, accessory.angle);
		}
		else if (characterAccessories.bodyCollider != null && characterAccessories.bodyCollider.Raycast(dropRay, out hit, 100f))
		{
			Vector3 offset = characterAccessories.bodyCollider.transform.InverseTransformPoint(position);
			characterAccessories.AttachToBody(accessory, offset, accessory.angle);
		}
		else
		{
			return false;
		}
		accessory.OnAccessoryAttached();
		return true;
	}

	private bool FindNearestHairPoint(Character character, Vector3 position, out Hair nearestHair, out int nearestPoint)
	{
		nearestHair = null;
		nearestPoint = -1;
		// Starting at hairAttachDistance means a point must be strictly closer than that. If no
		// point is, nearestHair stays null and false is returned.
		float nearestDistance = hairAttachDistance;
		Hair[] hairs = character.characterHairs.hairs;
		for (int h = 0; h < hairs.Length; h++)
		{
			CustomLineRenderer line = hairs[h].customLineRenderer;
			if (line.isInvisible)
			{
				continue;
			}
			for (int i = 0; i < line.points.Length; i++)
			{
				Vector3 point = line.transform.TransformPoint(line.points[i].position);
				// Converting to Vector2 drops z, so only screen-plane x and y count and layering
				// depth is ignored.
				float distance = Vector2.Distance(point, position);
				if (distance < nearestDistance)
				{
					nearestDistance = distance;
					nearestHair = hairs[h];
					nearestPoint = i;
				}
			}
		}
		return nearestHair != null;
	}
}
