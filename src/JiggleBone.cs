/*
 * Makes a child bone lag behind and overshoot its rest direction with a simple spring, so it
 * wobbles when its parent moves. Awake places a target point targetDistance along boneAxis,
 * optionally in the local space of transformToJiggleLocalTo, and Update pulls a simulated point
 * toward that target each frame and turns the bone to look at it, with optional squash and
 * stretch. SetEnabled(false) makes Update ease scale and local rotation back to their stored
 * values and then turn the component off. SetEnabled(true) turns it back on.
 */
using UnityEngine;

public class JiggleBone : MonoBehaviour
{
    public bool SquashAndStretch;

    [Tooltip("Set a transform to JUST jiggle relative to that transform ignoring all global motions.")]
    public Transform transformToJiggleLocalTo;

    public bool debugMode = true;

    Vector3 targetPos = Vector3.zero;
    Vector3 dynamicPos = Vector3.zero;
    Vector3 dynamicPosTarget = Vector3.zero;

    public Vector3 boneAxis = new Vector3(0.0f, 1.0f, 0.0f);
    public Vector3 boneLookAxis = new Vector3(0.0f, 0.0f, -1.0f);
    public Vector3 boneFixRotation = new Vector3(90f, 0f, 0f);
    public float targetDistance = 2;
    public Vector3 axisStiffness = new Vector3(0.2f, 0.2f, 0.2f);
    public float bMass = 0.9f;
    public float bDamping = 0.75f;
    public float bGravity = 0.75f;

    Vector3 force = Vector3.zero;
    Vector3 acc = Vector3.zero;
    Vector3 vel = Vector3.zero;

    private Quaternion _originalRotation;
    private Vector3 _originalScale;
    public float sideStretch = 0.15f;
    public float frontStretch = 0.2f;

    private bool _enabled = true;

    Quaternion _rotation;
    void Awake()
    {
        // Store out target's initial position
        targetPos = transform.position + transform.TransformDirection(new Vector3(boneAxis.x * targetDistance, boneAxis.y * targetDistance, boneAxis.z * targetDistance));
        // With a local reference transform, the whole simulation runs in that transform's space,
        // so the reference's own motion does not disturb the spring.
        if (transformToJiggleLocalTo != null)
        {
            targetPos = transformToJiggleLocalTo.InverseTransformPoint(targetPos);
        }

        dynamicPos = targetPos;
        dynamicPosTarget = targetPos;

        // Stiffness is the fraction of the remaining offset applied as force each frame, so it is
        // kept in 0..1.
        axisStiffness.x = Mathf.Clamp(axisStiffness.x, 0, 1);
        axisStiffness.y = Mathf.Clamp(axisStiffness.y, 0, 1);
        axisStiffness.z = Mathf.Clamp(axisStiffness.z, 0, 1);

        _originalRotation = transform.localRotation;

        _rotation = transform.rotation;

        // Update reads transform.parent.rotation for the look-up vector, so a root object cannot
        // run this component.
        if (transform.parent == null)
            Destroy(this);
    }

    /// <summary>
    /// originalScale is the scale Update eases back to while disabled. Enabling only sets the flag
    /// and re-enables the component. It does not restore any spring state.
    /// </summary>
    public void SetEnabled(bool enabled, Vector3 originalScale)
    {
        this._originalScale = originalScale;

        this._enabled = enabled;

        if (enabled && !this.enabled)
            this.enabled = true;
    }

    void Update()
    {
        if (!_enabled)
        {
            // Both moves run at 10 per second: 10 scale units per second and 10 degrees per
            // second. The component switches itself off only once both have reached their stored
            // values exactly.
            var scale = Vector3.MoveTowards(transform.localScale, _originalScale, Time.deltaTime * 10);
            transform.localScale = scale;

            var rot = Quaternion.RotateTowards(transform.localRotation, _originalRotation, Time.deltaTime * 10);
            transform.localRotation = rot;

            if (scale == _originalScale && rot == _originalRotation)
                this.enabled = false;

            return;
        }

        var quat = transform.rotation;
        transform.rotation = default(Quaternion);

        Vector3 wantedPos = transform.TransformDirection(
            new Vector3(
            (boneAxis.x) * targetDistance,
            (boneAxis.y) * targetDistance,
            (boneAxis.z) * targetDistance
            ));

        // Find out where it wants to go
        Vector3 target = transform.position + wantedPos;

        if (transformToJiggleLocalTo != null)
            target = transformToJiggleLocalTo.InverseTransformPoint(target);

        // Spring step, worked per axis with the defaults. An offset of 1 and stiffness 0.2 give a
        // force of 0.2. Dividing by mass 0.9 gives acceleration ≈0.222, and damping 0.75 adds
        // ≈0.056 to the velocity. The point then moves by the velocity plus the raw force.
        force = Vector3.Scale(target - (dynamicPosTarget), axisStiffness);

        acc = force / bMass;

        vel += acc * (1.0f - bDamping);
        dynamicPosTarget += vel + force;
        dynamicPos = Vector3.Lerp(dynamicPos, dynamicPosTarget, 1);

        // The simulated point is brought back to world space so LookAt gets a world position.
        if (transformToJiggleLocalTo != null)
            dynamicPos = transformToJiggleLocalTo.TransformPoint(dynamicPos);

        transform.LookAt(
           dynamicPos,
            transform.parent.rotation * boneLookAxis
            );

        var fixedRot = transform.rotation * Quaternion.Euler(boneFixRotation);

        // The rotation is smoothed toward the corrected look rotation at a rate of 20×deltaTime
        // per frame, which softens sudden jumps.
        _rotation = Quaternion.Slerp(_rotation, fixedRot, Time.deltaTime * 20);
        transform.rotation = _rotation;
        _rotation = transform.rotation;

        if (SquashAndStretch)
        {
            // Stretch depends on how far the simulated point lags the target. Example: boneAxis
            // (0,1,0) and a lag of 0.5 give y = 1 + 0.5×0.2 = 1.1, while x and z = 1 − 0.5×0.15 =
            // 0.925.
            Vector3 diff = dynamicPosTarget - target;
            var change = diff.magnitude;
            float x;
            if (boneAxis.x == 0)
                x = 1f + (-change * sideStretch);
            else
                x = 1f + (change * frontStretch);
            float y;
            if (boneAxis.y == 0)
                y = 1f + (-change * sideStretch);
            else
                y = 1f + (change * frontStretch);

            float z;
            if (boneAxis.z == 0)
                z = 1f + (-change * sideStretch);
            else
                z = 1f + (change * frontStretch);

            transform.localScale = new Vector3(x, y, z);
        }

        if (debugMode)
        {

            // Draw some lines so we can see what's goin' on
            // Bone Direction
            Debug.DrawRay(transform.position, wantedPos, Color.blue);
            // Look Direction
            Debug.DrawRay(transform.position, boneLookAxis, Color.green);
            // Destination of Target
            Debug.DrawRay(target, Vector3.up * 0.2f, Color.yellow);
            // Our Current Destination
            Debug.DrawRay(dynamicPos, Vector3.up * 0.2f, Color.red);
        }
    }
}
