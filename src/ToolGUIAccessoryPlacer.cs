/*
 * Manages a tool button that shows one accessory waiting in a box and lets the player drag it onto
 * the character. Setup spawns the first item. LateTick moves that item along the
 * appearStart–appearEnd path using the shared appear curve, forward while the box is open and
 * backward while it is closed. It also notices when a drag begun by Press has ended and spawns the
 * next item. SpawnNextItem cycles through accessoriesList, skipping the clothing already worn, and
 * advances when an item was dropped or its entry's spawn count is used up. The button counts as
 * selected while a drag is in progress.
 */
using UnityEngine;

public class ToolGUIAccessoryPlacer : ToolGUI
{
	public Animation boxAnimation;

	public float appearTimeOffset;

	public float closeTimeOffset;

	public bool adaptativeCollider;

	/// <summary>
	/// Makes the collider fit run once per spawned item; reset in SpawnNextItem.
	/// </summary>
	private bool _adjustedCollider;

	public AppContentSelector accessoriesListSelector;

	public Accessory[] accessoriesList;

	public Transform appearStartTransform;

	public Transform appearEndTransform;

	public Transform shadowTransform;

	private AccessoryPlacerShadow _shadow;

	public bool randomizeAppearRotation;

	private Quaternion _originalStartRotation;

	private Quaternion _originalEndRotation;

	private Accessory _accessory;

	/// <summary>
	/// The item handed to the drag; LateTick compares it with the drag's accessory to detect that
	/// the drag ended.
	/// </summary>
	private Accessory _draggedAccessory;

	private ToolAccessoryPlacer _toolAccessory;

	private AccessoryManager _accessoryManager;

	/// <summary>
	/// Set by Press and cleared by LateTick or AnimateUnselectGUI; IsSelectedTool reports whether
	/// it is non-null.
	/// </summary>
	[System.NonSerialized]
	private AccessoryDragging _accessoryDragging;

	private StationManager _stationManager;

	private AnimationState _openClip;

	private AnimationState _closeClip;

	/// <summary>
	/// Position on the appear curve in seconds: rises to _accessoryAppearDuration while open and
	/// falls to 0 while closed.
	/// </summary>
	private float _accessoryAnimationTime;

	private float _accessoryAppearDuration;

	private AnimationCurve _accessoryAppearCurve;

	private bool _boxOpened;

	/// <summary>
	/// Press ignores touches while this is true; LateTick clears it once the appear animation
	/// advances.
	/// </summary>
	private bool _animatingBoxOpening;

	/// <summary>
	/// Starts at -1 so the first SpawnNextItem steps to index 0.
	/// </summary>
	private int _currentIndex = -1;

	/// <summary>
	/// A per-instance extra of 0 to 0.2 on the retraction speed.
	/// </summary>
	private float _uniqueRandom;

	private float _lastSpawnTime;

	public override void Setup()
	{
		base.Setup();
		if (accessoriesListSelector != null)
		{
			accessoriesList = accessoriesListSelector.content<AccessoriesListContent>().accessories;
		}
		_toolAccessory = Game.Instance.toolManager.ToolTypeToTool(ToolType.AccessoriesPlacer) as ToolAccessoryPlacer;
		_accessoryManager = Game.Instance.accessoryManager;
		_stationManager = Game.Instance.stationManager;
		_accessoryAppearCurve = Game.Instance.curveManager.accessoryAppearCurve;
		// The appear duration is the time of the curve's last key.
		_accessoryAppearDuration = _accessoryAppearCurve.keys[_accessoryAppearCurve.length - 1].time;
		if (boxAnimation != null)
		{
			_openClip = boxAnimation["open"];
			_closeClip = boxAnimation["close"];
			_boxOpened = false;
			_animatingBoxOpening = false;
		}
		else
		{
			// Without a box animation, the box counts as open from the start.
			_boxOpened = true;
			_animatingBoxOpening = true;
		}
		_uniqueRandom = Random.Range(0f, 0.2f);
		if (randomizeAppearRotation)
		{
			_originalStartRotation = appearStartTransform.localRotation;
			_originalEndRotation = appearEndTransform.localRotation;
		}
		if (shadowTransform != null)
		{
			_shadow = new AccessoryPlacerShadow(shadowTransform);
		}
		SpawnNextItem(lastItemWasDropped: true);
	}

	public override void OnStationStart()
	{
		base.OnStationStart();
		if (!_boxOpened)
		{
			if (_openClip != null)
			{
				// Opening starts at the mirror of how far closing got, e.g. a close clip at 0.3
				// starts open at 0.7, so the lid does not jump.
				_openClip.normalizedTime = 1f - Mathf.Min(1f, _closeClip.normalizedTime);
				boxAnimation.CrossFade("open", 0.1f);
			}
			_boxOpened = true;
			_animatingBoxOpening = true;
		}
	}

	public override void OnStationUpdate()
	{
		base.OnStationUpdate();
		// The box closes only during a scene change, and never for clothing lists, which are
		// judged by the first entry.
		if (!Game.Instance.changingScene || accessoriesList[0].accessoryType == AccessoryType.Clothing || !_boxOpened)
		{
			return;
		}
		if (_closeClip != null)
		{
			_closeClip.normalizedTime = 1f - Mathf.Min(1f, _openClip.normalizedTime);
			boxAnimation.CrossFade("close", 0.1f);
		}
		_boxOpened = false;
	}

	public override void Press(STTouch touch)
	{
		// A touch starts a drag only once the item has appeared, no accessory is being dragged
		// anywhere, and none is in progress here with an item available.
		if (touch != null && !_animatingBoxOpening && !_accessoryManager.IsDraggingAccessory())
		{
			touch.Used = true;
			if (_accessoryDragging == null && _accessory != null)
			{
				_accessory.insideBox = false;
				_accessoryDragging = _toolAccessory.StartPlacing(_accessory, touch);
				_draggedAccessory = _accessory;
				_accessory = null;
			}
		}
		// The tool is selected even when no drag started.
		base.Press(touch);
	}

	protected override void AnimateSelectGUI()
	{
		base.AnimateSelectGUI();
	}

	public override bool IsSelectedTool(ToolType type)
	{
		// Ignores type; selection follows the drag state alone.
		return _accessoryDragging != null;
	}

	public override void LateTick()
	{
		// The drag has ended once the drag no longer holds the item handed to it. A dropped
		// (unplaced) item advances to the next entry, while a placed one may repeat the current
		// entry.
		if (_accessoryDragging != null && (_accessoryDragging.draggedAccessory == null || _accessoryDragging.draggedAccessory != _draggedAccessory))
		{
			SpawnNextItem(!_draggedAccessory.placed);
			_accessoryDragging = null;
			_draggedAccessory = null;
		}
		if (_boxOpened)
		{
			// Appearing waits until the open clip passes appearTimeOffset, then advances at one
			// curve second per second.
			if (_accessoryAnimationTime < _accessoryAppearDuration && (_openClip == null || _openClip.normalizedTime > appearTimeOffset))
			{
				_accessoryAnimationTime = Mathf.MoveTowards(_accessoryAnimationTime, _accessoryAppearDuration, Game.deltaTime);
				_animatingBoxOpening = false;
			}
		}
		else if (_accessoryAnimationTime > 0f && (_closeClip == null || _closeClip.normalizedTime > closeTimeOffset))
		{
			// Retraction runs 1.2 to 1.4 times faster than appearing.
			_accessoryAnimationTime = Mathf.MoveTowards(_accessoryAnimationTime, 0f, Game.deltaTime * (1.2f + _uniqueRandom));
		}
		if (_accessory != null)
		{
			float t = _accessoryAppearCurve.Evaluate(_accessoryAnimationTime);
			// Runs once after the item has fully appeared. The sphere center is shifted so that
			// the sphere's top, transform y plus center plus radius, meets the world top of the
			// accessory's box collider.
			if (_accessoryAnimationTime >= _accessoryAppearDuration && adaptativeCollider && !_adjustedCollider)
			{
				_adjustedCollider = true;
				if (collider is SphereCollider sphereCollider)
				{
					BoxCollider boxCollider = _accessory.collider as BoxCollider;
					Vector3 colliderTop = _accessory.transform.TransformPoint(boxCollider.center);
					float colliderTopY = colliderTop.y += _accessory.transform.TransformVector(boxCollider.size * 0.5f).y;
					Debug.DrawRay(colliderTop, Vector3.forward, Color.red);
					Vector3 center = sphereCollider.center;
					center.y = colliderTopY - (transform.position.y + sphereCollider.radius);
					sphereCollider.center = center;
				}
			}
			// Unclamped, so curve values outside 0..1 overshoot the endpoints.
			Vector3 position = Vector3.LerpUnclamped(appearStartTransform.position, appearEndTransform.position, t);
			Quaternion rotation = Quaternion.LerpUnclamped(appearStartTransform.rotation, appearEndTransform.rotation, t);
			Vector3 localScale = Vector3.LerpUnclamped(appearStartTransform.localScale, appearEndTransform.localScale, t);
			_accessory.transform.position = position;
			_accessory.transform.rotation = rotation;
			_accessory.transform.localScale = localScale;
		}
		if (_shadow != null)
		{
			// The shadow follows the boxed item, or the dragged item once the box is empty.
			Accessory accessory = _accessory != null ? _accessory : _draggedAccessory;
			if (accessory != null)
			{
				_shadow.Update(accessory);
			}
		}
	}

	protected override void AnimateUnselectGUI()
	{
		base.AnimateUnselectGUI();
		if (_accessoryDragging != null)
		{
			// Deselecting mid-drag releases the item and spawns a replacement, which by default
			// advances to the next entry.
			_accessoryManager.ReleaseDraggedAccessory(_accessoryDragging.draggedAccessory);
			_accessoryDragging = null;
			SpawnNextItem();
		}
	}

	private void SpawnNextItem(bool lastItemWasDropped = true)
	{
		// The first call comes from Setup with true, so _currentIndex is no longer -1 when it is
		// indexed here.
		if (lastItemWasDropped || accessoriesList[_currentIndex].itemsToSpawnLeft == 0f)
		{
			bool foundNextAccessory = false;
			// Steps cyclically through the list, skipping the cloth the character is currently
			// wearing.
			while (!foundNextAccessory)
			{
				_currentIndex++;
				if (_currentIndex >= accessoriesList.Length)
				{
					_currentIndex = 0;
				}
				foundNextAccessory = true;
				Accessory accessory = accessoriesList[_currentIndex];
				if (accessory.accessoryType == AccessoryType.Clothing)
				{
					ClothAccessory cloth = Game.Instance.characterManager.characterInstance.characterClothes.GetCloth();
					if (cloth == accessory)
					{
						foundNextAccessory = false;
					}
				}
			}
			// Resets the entry's remaining count, e.g. itemsToSpawnWhilePlacing 3 then decrements
			// to 2, 1, 0 over three spawns; at 0, a placed item no longer repeats the entry.
			accessoriesList[_currentIndex].itemsToSpawnLeft = accessoriesList[_currentIndex].itemsToSpawnWhilePlacing;
		}
		accessoriesList[_currentIndex].itemsToSpawnLeft -= 1f;
		_accessoryAnimationTime = 0f;
		_accessory = _accessoryManager.InstantiateAccessory(accessoriesList[_currentIndex]);
		_accessory.insideBox = true;
		_accessory.startingScale = _accessory.transform.localScale;
		// The drop target is the path's end, although the item starts at the path's start.
		_accessory.startingPosition = appearEndTransform.position;
		_accessory.transform.position = appearStartTransform.position;
		_adjustedCollider = false;
		if (_accessory.accessoryType == AccessoryType.Clothing)
		{
			// Clothing spawns puff 3 smoke particles, or only 0 to 2 within 0.5 s of the last full
			// puff; the timestamp updates only on full puffs.
			float timeSinceLastSpawn = Time.time - _lastSpawnTime;
			int numberToEmit = 3;
			if (timeSinceLastSpawn < 0.5f)
			{
				numberToEmit = Random.Range(0, 3);
			}
			else
			{
				_lastSpawnTime = Time.time;
			}
			Game.Instance.particleEffectsManager.Emit(EffectType.PoofSmoke, appearEndTransform.position, numberToEmit);
			if (_shadow != null)
			{
				_shadow.Appear();
			}
		}
		if (randomizeAppearRotation)
		{
			float appearAngle = Random.Range(-10f, 10f);
			// Both ends share a tilt of ±10° around z, and the start adds an integer offset from
			// -5 to 4 degrees.
			appearStartTransform.localRotation = _originalStartRotation * Quaternion.Euler(0f, 0f, appearAngle + Random.Range(-5, 5));
			appearEndTransform.localRotation = _originalEndRotation * Quaternion.Euler(0f, 0f, appearAngle);
		}
	}
}
