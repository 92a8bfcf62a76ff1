/*
 * Pulls a transform toward a followed point while a finger is down and lets it spring back on
 * release. Each Distort call adds a smoothed offset to the transform's world position and
 * subtracts it from the optional counter transform. Because of this, the offset builds on whatever
 * position the transform has at call time.
 */
using UnityEngine;

public class DistortAnimationPosition {
  public Transform transform;
  public Transform counterTransform;
  public float responsiveness;
  public float offsetFactor;
  public float returnFactor;
  public AnimationGroup animationGroup;
  public float clampMagnitude;
  public Vector3 basePosition;
  public bool isInverted;

  private float _startDelay = 0.5f;
  private Vector3 _currentOffset = Vector3.zero;
  private float _timeSinceStarted;
  private bool _hasCounterTransform;

  public DistortAnimationPosition() { }

  public DistortAnimationPosition(Transform transform, Transform counterTransform,
      float responsiveness, float offsetFactor, float returnFactor, AnimationGroup animationGroup, float clampMagnitude = 0f) {
    this.transform = transform;
    this.counterTransform = counterTransform;
    this.responsiveness = responsiveness;
    this.offsetFactor = offsetFactor;
    this.returnFactor = returnFactor;
    this.animationGroup = animationGroup;
    this.clampMagnitude = clampMagnitude;
    this.basePosition = transform.localPosition;
    this._hasCounterTransform = this.counterTransform != null;
  }

  public void RestartDistort() {
    _currentOffset *= 0f;
  }

  public void Distort(Vector3 positionToFollow, bool fingerDown, float deltaTime) {
    if (fingerDown) {
      _timeSinceStarted += deltaTime;

      float faceOffsetFactor = offsetFactor;
      // The pull eases in quadratically over the first 0.5 seconds, so at 0.25 seconds it is a
      // quarter of offsetFactor.
      if (_timeSinceStarted < _startDelay) {
        faceOffsetFactor = offsetFactor * (_timeSinceStarted / _startDelay) * (_timeSinceStarted / _startDelay);
      }
      if (isInverted) {
        faceOffsetFactor *= -1;
      }
      // The followed point is taken in the transform's local space, and its depth is then dropped.
      Vector3 targetPosition = transform.InverseTransformPoint(positionToFollow);
      targetPosition.x *= faceOffsetFactor;
      targetPosition.y *= faceOffsetFactor;
      targetPosition.z = 0f;

      // factor scales with deltaTime relative to the constant. When deltaTime equals it, factor
      // equals responsiveness, so 0.2 blends 20% toward the target. A step twice as long blends
      // 40%.
      float factor = responsiveness * deltaTime / 0.01666666753590107f;
      _currentOffset = _currentOffset * (1 - factor) + targetPosition * factor;
      
      if (clampMagnitude > 0) {
        _currentOffset = Vector3.ClampMagnitude(_currentOffset, clampMagnitude);
      }
      transform.position += _currentOffset;
      if (_hasCounterTransform) {
        counterTransform.position -= _currentOffset;
      }
    }
    else {
      // On release, the offset shrinks by returnFactor, clamped to 0..1, on each call regardless
      // of frame time. The ease-in restarts on the next press.
      float clampedReturnFactor = returnFactor;
      if (clampedReturnFactor < 0f) {
        clampedReturnFactor = 0f;
      } else if (clampedReturnFactor > 1f) {
        clampedReturnFactor = 1f;
      }
      _currentOffset *= clampedReturnFactor;
      transform.position += _currentOffset;
      if (_hasCounterTransform) {
        counterTransform.position -= _currentOffset;
      }
      _timeSinceStarted = 0f;
    }
  }
}
