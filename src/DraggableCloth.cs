using System;
using UnityEngine;

/// <summary>
/// Maps one cloth type to its candidate renderers; Setup enables one of them chosen at random.
/// </summary>
[Serializable]
public class ClothTypeToMeshData
{
    public ClothType clothType;
    public MeshRenderer[] meshRenderer;
}

public class DraggableCloth : MonoBehaviour
{

    public ClothTypeToMeshData[] clothTypeToMeshData;

    public Transform jiggleBone;

    /// <summary>
    /// Rotation looking along +Z, used as the reference when limiting the motion tilt.
    /// </summary>
    static Quaternion _forwardRotation = Quaternion.LookRotation(Vector3.forward);

    ClothAccessory _accessory;

    CharacterClothes _characterClothing;

    ClothManager _clothManager;

    Renderer _clothRenderer;

    Vector3 _rotation = Vector3.forward;

    int _innertiaID;

    AnimationCurve _grabClothAnimationCurve;
    AnimationCurve _clothOnCharacterAnimationCurve;

    float _enableJiggleBoneTimer;

    float _scaleAnimationTime;
    float _scaleAnimationDuration;

    bool _animatingRotation;
    float _animateRotationTime;
    Quaternion _originalRotation;

    public void Awake()
    {
        _innertiaID = Shader.PropertyToID("_InnertiaVector");
    }

    public void Setup(ClothAccessory accessory)
    {
        _accessory = accessory;
        _animatingRotation = false;

        _grabClothAnimationCurve = Game.Instance.curveManager.clothPlaceRotationCurve;
        _characterClothing = Game.Instance.characterManager.characterInstance.characterClothes;
        _clothManager = Game.Instance.clothManager;
        _clothOnCharacterAnimationCurve = Game.Instance.curveManager.clothOnCharacterScaleCurve;
        // The scale animation runs from 0 to the time of the curve's last key, so that key time
        // serves as the duration.
        _scaleAnimationDuration = _clothOnCharacterAnimationCurve.keys[_clothOnCharacterAnimationCurve.length - 1].time;

        // Only the first entry whose type matches the accessory is used.
        for (int i = 0; i < clothTypeToMeshData.Length; ++i)
        {
            var clothTypeToMesh = clothTypeToMeshData[i];
            if (clothTypeToMesh.clothType == accessory.clothType)
            {
                _clothRenderer = clothTypeToMesh.meshRenderer[UnityEngine.Random.Range(0, clothTypeToMesh.meshRenderer.Length)];
                _clothRenderer.gameObject.SetActive(true);
                break;
            }
        }

        // The jiggle bone is enabled once this 0.1 second delay has run out.
        _enableJiggleBoneTimer = 0.1f;
        _scaleAnimationTime = 0f;

        // Assigning sharedMaterial and then reading material gives this renderer its own copy, so
        // the texture and inertia vector affect only this cloth; UnSetup destroys that copy.
        _clothRenderer.sharedMaterial = _clothManager.wooblyClothMaterial;
        _clothRenderer.material.mainTexture = accessory.clothMaterial.mainTexture;

        transform.position = _accessory.transform.position;
        
    }

    public void Update()
    {
        if (_enableJiggleBoneTimer > 0f)
        {
            _enableJiggleBoneTimer -= Time.deltaTime;
            if (_enableJiggleBoneTimer < 0f)
            {
                jiggleBone.gameObject.SetActive(true);
            }
        }

        // Once the jiggle bone is on, its forward in the renderer's local space goes into xyz and
        // the renderer's world height into w, then each component is scaled by the manager's
        // innertiaScale.
        if (_enableJiggleBoneTimer < 0f)
        {
            var localJiggleDir = _clothRenderer.transform.InverseTransformVector(jiggleBone.forward);
            var innertiaVec = new Vector4(localJiggleDir.x, localJiggleDir.y, localJiggleDir.z, _clothRenderer.transform.position.y);
            innertiaVec = Vector4.Scale(innertiaVec, _clothManager.innertiaScale);
            _clothRenderer.material.SetVector(_innertiaID, innertiaVec);
        }
    }

    public void LateUpdate()
    {
        var insideBox = _accessory.insideBox;
        var pos = transform.position;
        var target = _accessory.transform.position;
        var rot = transform.rotation;
        var scale = _accessory.transform.localScale;


        // Inside the box the cloth takes the accessory's position and scale and keeps its own
        // rotation.
        if (!insideBox)
        {
            // Leaving the box starts the grab animation once: the start time and rotation are
            // recorded and the jiggle bone is enabled.
            if (!_animatingRotation)
            {
                _animateRotationTime = Time.time;
                _originalRotation = transform.rotation;
                _animatingRotation = true;
                jiggleBone.gameObject.SetActive(true);
            }

            if (_animatingRotation)
            {
                var animationValue = _grabClothAnimationCurve.Evaluate(Time.time - _animateRotationTime);
                scale += Vector3.one * 0.3f * animationValue;
                rot = Quaternion.LerpUnclamped(_originalRotation, Quaternion.LookRotation(Vector3.down + Vector3.forward * 0.8f, Vector3.forward), animationValue);
            }

            // Covers 20*deltaTime of the remaining distance each frame; at 60 fps that is a third
            // of the gap.
            target = Vector3.Lerp(pos, target, Time.deltaTime * 20f);

            var onDroppableArea = _accessory.falling == false && _accessory.validDrag && _characterClothing.ClothOverDroppableArea(_accessory);

            // Moves toward the duration at 2 per second while over a droppable area, and back to 0
            // at 1 per second otherwise.
            _scaleAnimationTime = Mathf.MoveTowards(_scaleAnimationTime, onDroppableArea ? _scaleAnimationDuration : 0f,
                Time.deltaTime * (onDroppableArea ? 2f : 1f));

            var direction = (target - pos) / Time.deltaTime;
            direction.y *= 0.9f;
            direction.x *= 0.5f;
            // Depth grows with vertical speed and is clamped by Lerp: |y| of 2 or less gives 10, 6
            // gives 15, 10 or more gives 20.
            direction.z = Mathf.Lerp(10f, 20f, (Mathf.Abs(direction.y) - 2f) / 8f);

            var newRot = Quaternion.LookRotation(direction);
            var angle = Quaternion.Angle(_forwardRotation, newRot);
            // Limits the tilt from forward to 45 degrees: an angle of 90 gives 0.5, and angles up
            // to 45 give 1.
            var nerfer = angle == 0f ? 0f : Mathf.Min(45f, angle) / angle;

            //https://www.wolframalpha.com/input/?i=slerp+between+forward+and+x,+amount,+0,1&x=-35&y=-9 slerp nerf for extremely high values
            direction = Quaternion.Slerp(_forwardRotation, newRot, nerfer) * Vector3.forward;
            
            _rotation = Vector3.Slerp(_rotation, direction, Time.deltaTime * 10f);
            var onCharacterAnimationTime = _clothOnCharacterAnimationCurve.Evaluate(_scaleAnimationTime);
            if (_accessory.animatingAttachmentToBody)
            {
                onCharacterAnimationTime += _accessory.attachmentAnimationLerp;
            }
            
            // The on-character curve value, plus the attachment progress while attaching, both
            // tips the facing downward and enlarges the scale by that fraction.
            rot = rot * Quaternion.LookRotation(_rotation + (Vector3.down * onCharacterAnimationTime));
            scale *= 1f + onCharacterAnimationTime;
        }

        transform.position = target;
        transform.rotation = rot;
        transform.localScale = scale;
    }

    public void UnSetup()
    {
        // Deactivates the chosen mesh so a later Setup on this object can enable another.
        _clothRenderer.gameObject.SetActive(false);
        Destroy(_clothRenderer.material);
        _clothRenderer = null;


        _accessory = null;
    }
}
