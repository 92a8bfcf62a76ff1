/*
 * A draggable clothing accessory that, once dropped on the character, flies toward the body and
 * shrinks, then hands itself to the character's clothes and is freed. OnAccessoryAttached arms the
 * flight, LateUpdate plays it frame by frame from a shared curve, and OnAccessoryDrag plays in and
 * out sounds while the cloth hovers. Start takes a cloth object from the cloth manager, which
 * OnDestroy gives back.
 */
using System;
using UnityEngine;

public sealed class ClothAccessory : Accessory 
{
    public Material clothMaterial;
    public ClothType clothType;

    private GameObject _clothGO;

    private AnimationCurve _attachmentAnimationCurve;
    private float _attachmentAnimationDuration;
    private float _attachmentAnimationTime;
    private Vector3 _originalPosition;
    private Vector3 _targetPosition;
    private Vector3 _originalScale;

    [NonSerialized]
    public bool animatingAttachmentToBody;
    [NonSerialized]
    public float attachmentAnimationLerp;

    public void Start()
    {
        _clothGO = Game.Instance.clothManager.GetClothGOFromClothAccessory(this);
        animatingAttachmentToBody = false;
    }

    public override void OnAccessoryAttached()
    {
        base.OnAccessoryAttached();
        // The guard keeps a second attach during the flight from restarting it. The duration is
        // the time of the curve's last key. The target sits half a unit above and half a unit in
        // front of the character root.
        if(!animatingAttachmentToBody)
        {
            animatingAttachmentToBody = true;
            _attachmentAnimationCurve = Game.Instance.curveManager.clothPlacedAnimationCurve;
            _attachmentAnimationDuration = _attachmentAnimationCurve.keys[_attachmentAnimationCurve.length-1].time;
            _attachmentAnimationTime = 0;
            _originalPosition = transform.position;
            _targetPosition = Game.Instance.characterManager.characterInstance.characterRootPos + (Vector3.up * 0.5f) + Vector3.forward/2;
            _originalScale = transform.localScale;
            // Reset so the next drag starts from "not over the character", and its first entry
            // plays the In sound.
            _isOverCharacterDuringDrag = false;
        }    
    }
    private bool _isOverCharacterDuringDrag;

    public void LateUpdate()
    {
        if(animatingAttachmentToBody && _attachmentAnimationTime < _attachmentAnimationDuration)
        {
            attachmentAnimationLerp = _attachmentAnimationCurve.Evaluate(_attachmentAnimationTime);
            // Unclamped lerps let curve values outside 0..1 overshoot the path. The scale factor
            // is 1 − 0.7·lerp, so at lerp 1 the cloth is 30% of its starting size.
            transform.position = Vector3.LerpUnclamped(_originalPosition, _targetPosition, attachmentAnimationLerp);
            transform.localScale = _originalScale * Mathf.LerpUnclamped(1f, 0f, 0.7f * attachmentAnimationLerp);
            _attachmentAnimationTime += Time.deltaTime;
            // Once time passes the duration, the cloth is placed on the character and the
            // accessory is returned to the manager. The outer time check then stops further
            // updates.
            if(_attachmentAnimationTime > _attachmentAnimationDuration)
            {
                Game.Instance.characterManager.characterInstance.characterClothes.PlaceCloth(this);
                Game.Instance.accessoryManager.FreeAccessory(this);
            }
        }
    }

    public override void OnAccessoryDrag()
    {
        bool isOverCharacter = Game.Instance.characterManager.characterInstance.characterClothes.ClothOverDroppableArea(this);
        // Sounds fire only when the hover state changes, not on every drag frame.
        if(isOverCharacter && !_isOverCharacterDuringDrag)
        {
            AccessoryManager.Instance.PlayAccessorySound(accessorySoundType, AccessorySoundEventType.In);
        }
        else if(!isOverCharacter && _isOverCharacterDuringDrag)
        {
            AccessoryManager.Instance.PlayAccessorySound(accessorySoundType, AccessorySoundEventType.Out);
        }

        _isOverCharacterDuringDrag = isOverCharacter;
    }

    public override bool SupportsMultiTouchScaleRotation()
    {
        return false;
    }

    public override bool SupportsLayering()
    {
        return false;
    }

    public void OnDestroy()
    {
        // Each link is checked before use, so teardown never calls into a manager that no longer
        // exists.
        if (_clothGO != null
            && Game.Instance != null
            && Game.Instance.clothManager != null)
        {
            Game.Instance.clothManager.FreeClothGO(_clothGO);
        }
        
        _clothGO = null;
    }

	public void Set (Character character)
    {
        // The accessory registers itself as its own prefab before the character's clothes take it.
        accessoryPrefab = this;

        character.characterClothes.Set(this);
    }
}
