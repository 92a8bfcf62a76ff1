/*
 * Tilts a transform around z toward a followed point while a finger is down, then eases it back on
 * release. The tilt is the point's local x times y, scaled by 5. It is eased in over one second
 * and smoothed at a rate scaled by frame time. It is also damped by how far the rotation has
 * already turned.
 */
using UnityEngine;

public class DistortAnimationRotation {
  public Transform transform;
  public float responsiveness;
  public float offsetFactor;
  public float returnFactor;
  public float baseRotation;
  public AnimationGroup animationGroup;
  public bool isInverted;

  private float _startDelay = 1f;
  private float _rotationClamp = 0.4f;
  private float _animationOffset;
  private float _timeSinceStarted;
  private float _offsetDamp;

  public DistortAnimationRotation() { }

  public DistortAnimationRotation(Transform transform, float responsiveness, float offsetFactor, float returnFactor, AnimationGroup animationGroup) {
    this.transform = transform;
    this.responsiveness = responsiveness;
    this.offsetFactor = offsetFactor;
    this.returnFactor = returnFactor;
    this.animationGroup = animationGroup;
    this.baseRotation = transform.rotation.z;
  }

  public void RestartDistort() {
    _animationOffset = 0f;
  }

  public void Distort(Vector3 positionToFollow, bool fingerDown, float deltaTime) {
    if (fingerDown) {
      _timeSinceStarted += deltaTime;
      var faceOffsetFactor = 5f;
      if (_timeSinceStarted < _startDelay) {
        faceOffsetFactor *= (_timeSinceStarted / _startDelay) * (_timeSinceStarted / _startDelay);
      }
      if (isInverted) {
        faceOffsetFactor *= -1;
      }
      Vector3 targetPosition = transform.InverseTransformPoint(positionToFollow);
      var targetOffset = targetPosition.x * targetPosition.y * faceOffsetFactor;

      var factor = responsiveness * deltaTime / 0.01666666753590107f;
      // The damping factor comes from the previous call and starts at 0, so the first call adds no
      // tilt.
      _animationOffset = (_animationOffset * (1 - factor) + targetOffset * factor) * _offsetDamp;

      Quaternion targetQuaternion = transform.rotation * Quaternion.AngleAxis(_animationOffset, new Vector3(0f, 0f, 1f));
      // Damping falls linearly with the quaternion's z: at z 0.1 it is 0.75, and z becomes 0.075.
      // At 0.4 it reaches 0.
      _offsetDamp = 1f - Mathf.Abs(targetQuaternion.z) / _rotationClamp;
      targetQuaternion.z *= _offsetDamp;
      transform.rotation = targetQuaternion;
    }
    else {
      // The offset shrinks by returnFactor on each call, with no clamping here.
      _animationOffset *= returnFactor;
      Quaternion targetQuaternion = transform.rotation * Quaternion.AngleAxis(_animationOffset, new Vector3(0f, 0f, 1f));
      _offsetDamp = 1f - Mathf.Abs(targetQuaternion.z) / _rotationClamp;
      targetQuaternion.z *= _offsetDamp;
      transform.rotation = targetQuaternion;
      _timeSinceStarted = 0f;
    }
  }
}
