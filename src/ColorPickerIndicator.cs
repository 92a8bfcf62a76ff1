/*
 * Moves and scales an on-screen marker toward a touch point. OnTouchUpdate projects each touch
 * onto a plane fixed at the first touch and keeps Update's logic running for one second. Update
 * slerps the marker toward that target, animates between a resting and a dragged scale, stretches
 * it along its motion, and shrinks it to zero while the game is changing scene. _draggingDectector
 * links the two methods: OnTouchUpdate sets it and each processed Update clears it, so a processed
 * frame with no touch ends the drag.
 */
using UnityEngine;

public class ColorPickerIndicator : MonoBehaviour
{
    private bool _firstTouch;

    private float _movingScaleOffset = -0.1f;
    /// <summary>
    /// Multiplier on the final scale; it stays 1 until a scene change starts, then follows the
    /// touch-start curve from 1 to 0, and reading exactly 1 marks the first scene-change frame.
    /// </summary>
    private float _disappearScale = 1f;
    /// <summary>
    /// Seconds of Update logic left; each touch and every scene-change frame refill it to 1, so the
    /// marker settles for a second after the last touch and then stops.
    /// </summary>
    private float _updateLogicTime;
    private bool _draggingDectector;
    private bool _dragging;

    private AnimationCurve _movingAnimationCurve;
    private AnimationCurve _touchStartAnimationCurve;
    private AnimationCurve _touchEndAnimationCurve;
    private AnimationCurve _movementAccelerationCurve;
    private AnimationCurve _scaleTouchAnimationCurve;
    /// <summary>
    /// Motion amount that eases toward ten times the distance moved per frame; it drives both the
    /// speed curve and the stretch curve.
    /// </summary>
    private float _extraScaleDueToMovingLerp = 0;
    private float _scaleAnimationStartTime = 0;
    private float _scaleAtStartOfAnimation = 0;
    private float _scaleTarget = 0;
    private float _originalScale;
    private float _draggingScale;

    private Camera _mainCam;
    private Plane _interactionPlane;
    private Vector3 _targetPosition;
    private float _currentScale;
    private Game _game;

    public void Start()
    {
        _game = Game.Instance;
        _mainCam = _game.cameraManager.mainCamera;
        _movingAnimationCurve = _game.curveManager.colorIndicatorOnTouchMoveCurve;
        _touchStartAnimationCurve = _game.curveManager.colorIndicatorOnTouchStartCurve;
        _touchEndAnimationCurve = _game.curveManager.colorIndicatorOnTouchEndCurve;
        _movementAccelerationCurve = _game.curveManager.colorIndicatorMoveAcceleration;
        _originalScale = transform.localScale.x;
        _currentScale = _originalScale;
        // Dragging size is half again the resting size, e.g. 2 becomes 3; only localScale.x is
        // read and the scale is later applied uniformly.
        _draggingScale = _originalScale * 1.5f;
        _targetPosition = transform.position;
    }

    public void OnTouchUpdate(Vector3 targetPos)
    {
        if (!_firstTouch)
        {
            _firstTouch = true;
            // The plane is fixed once, through the marker's position at the first touch, and it
            // has to be set before UpdateTargetPosition uses it.
            _interactionPlane.SetNormalAndPosition(-transform.up, transform.position);
        }
        
        _updateLogicTime = 1f;
        UpdateTargetPosition(targetPos);
        _draggingDectector = true;
    }

    void Update()
    {
        if (_game.changingScene)
            _updateLogicTime = 1f;

        if (_updateLogicTime > 0)
        {
            _updateLogicTime = _updateLogicTime - Time.deltaTime;
            if (_firstTouch)
            {
                // update position
                Vector3 originalPos = transform.position;
                // The speed factor runs from 10 to 20 per second as the acceleration curve of the
                // motion amount goes from 0 to 1.
                Vector3 updatedPosition = Vector3.Slerp(originalPos, _targetPosition,
                    Time.deltaTime * Mathf.LerpUnclamped(10f, 20f, _movementAccelerationCurve.Evaluate(_extraScaleDueToMovingLerp)));
                transform.position = updatedPosition;

                // update size
                if (_dragging != _draggingDectector)
                {
                    _scaleAnimationStartTime = Time.time;
                    _scaleAtStartOfAnimation = _currentScale;

                    _dragging = _draggingDectector;
                    _scaleTouchAnimationCurve = _dragging ? _touchStartAnimationCurve : _touchEndAnimationCurve;
                    _scaleTarget = _dragging ? _draggingScale : _originalScale;
                }

                _currentScale = Mathf.LerpUnclamped(_scaleAtStartOfAnimation, _scaleTarget, _scaleTouchAnimationCurve.Evaluate(Time.time - _scaleAnimationStartTime));
                Vector3 scaleVector = Vector3.one * _currentScale;
                
                Vector3 movementVector = updatedPosition - originalPos;
                float movementMagnitude = movementVector.magnitude;
                // Example: moving 0.05 units this frame targets 0.5 at a rate of Lerp(40, 10,
                // 0.05) = 38.5 per second; larger moves, clamped at 1, slow the rate to 10.
                _extraScaleDueToMovingLerp = Mathf.MoveTowards(_extraScaleDueToMovingLerp, movementMagnitude * 10f, Time.deltaTime * Mathf.Lerp(40f, 10f, movementMagnitude));

                Vector3 localMovement = transform.InverseTransformDirection(movementVector);
                // Absolute local z movement goes into the x stretch and absolute x movement into
                // z, with y unstretched; a zero move normalizes to zero and adds no stretch.
                localMovement = new Vector3(Mathf.Abs(localMovement.z), 0, Mathf.Abs(localMovement.x));
                Vector3 extraScale = 2f * localMovement.normalized * _movingAnimationCurve.Evaluate(_extraScaleDueToMovingLerp);
                
                if (_game.changingScene)
                {
                    _updateLogicTime = 1;
                    // On the first scene-change frame the scale animation clock is set one frame
                    // back, and the shrink reuses that clock with the touch-start curve.
                    if (_disappearScale == 1f)
                        _scaleAnimationStartTime = Time.time - Time.deltaTime;

                    _disappearScale = Mathf.Lerp(1f, 0f, _touchStartAnimationCurve.Evaluate(Time.time - _scaleAnimationStartTime));
                }

                transform.localScale = (scaleVector + extraScale) * _disappearScale;
                _draggingDectector = false;
            }
        }
    }

    protected void UpdateTargetPosition(Vector3 targetPos)
    {
        float dist = 0f;
        // The world target is projected to the screen and cast back as a camera ray, so the target
        // lands where that ray meets the interaction plane.
        Ray deltaRay = _mainCam.ScreenPointToRay(_mainCam.WorldToScreenPoint(targetPos));
        _interactionPlane.Raycast(deltaRay, out dist);
        _targetPosition = deltaRay.GetPoint(dist);
    }
}
