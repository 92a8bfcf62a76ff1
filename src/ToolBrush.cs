/*
 * Bends hairs near the touch along the drag, and afro hairs also shove their close neighbours.
 * Action first fills the shared fields that Brush and BrushAfro read, then calls Brush on each
 * hair matching affectedHairLocationTypes. Brush picks a grabbed point, records per-point
 * distances capped at a threshold, and hands the hair to BrushAfro or BrushStraight. BrushAfro
 * flags neighbour hairs, which a second pass in Action pushes while counting down
 * _neighborHairsToProcess.
 */
using System;
using UnityEngine;

/// <summary>
///     Classic brush tool. In each frame, each hair will evaluate if they're close to the touch location, and if so they'll
///     update their shape as if they been moved away from the hair.
/// </summary>
public class ToolBrush : Tool
{
    private int _neighborHairsToProcess;

    private Vector3 _touchWorldPos;
    private Vector3 _prevTouchWorldPos;
    private Vector3 _deltaWorldTouch;
    private float _deltaTouchMagnitude;
    private int _framesToGoDown;
    private int _extraFramesGoDownBasedOnTouch;
    private int _touchDownFrames;

    public override void Action(ToolAction action)
    {
        var didAffectHair = false;
        Vector3 touchPos = action.touchWorldPos;
        Vector3 prevTouchPos = action.prevTouchWorldPos;
        float deltaTime = action.deltaTime;

        // Init some variables that each hair in Brush will need
        _neighborHairsToProcess = 0;
        _touchWorldPos = touchPos;
        _prevTouchWorldPos = prevTouchPos;
        _deltaWorldTouch = _touchWorldPos - _prevTouchWorldPos;
        _deltaTouchMagnitude = _deltaWorldTouch.magnitude;
        _framesToGoDown = 5;
        // Faster drags give non-afro hairs 0 to 20 extra go-down frames, with Lerp clamping speed
        // / 5 to the range 0..1. For example, 0.05 moved in 0.016 seconds is speed 3.125, factor
        // 0.625, giving 12 frames after truncation.
        _extraFramesGoDownBasedOnTouch = (int) Mathf.Lerp(0f, 20f, _deltaTouchMagnitude / deltaTime / 5f);
        _touchDownFrames = action.touch.FramesDown;

        for (var i = 0; i < character.characterHairs.hairCount; i++)
        {
            Hair hair = character.characterHairs.hairs[i];
            bool affectedHair = (hair.locationType & affectedHairLocationTypes) != 0;
            if (affectedHair && Brush(touchPos, prevTouchPos, hair, deltaTime))
            {
                didAffectHair = true;
            }
            hair.RemoveAttachedParticleAt(touchPos, -1);
        }
        if (didAffectHair)
        {
            _pendingToApplySmartHair = false;
        }
        // Each flagged hair is unflagged and counted down whether or not it is pushed. Only hairs
        // that Brush did not grab, that are unshaved afro hair and that are longer than 10% of
        // maxLength get pushed.
        if (_neighborHairsToProcess > 0 && didAffectHair)
        {
            for (var j = 0; j < character.characterHairs.hairCount && _neighborHairsToProcess > 0; j++)
            {
                Hair neighborHair = character.characterHairs.hairs[j];
                if (neighborHair.neighbourHairUpdate)
                {
                    neighborHair.neighbourHairUpdate = false;
                    _neighborHairsToProcess--;
                    if (!neighborHair.wasGrabbedLastFrame && !neighborHair.isShaved && neighborHair.hairType == HairTypeEnum.Afro &&
                        neighborHair.length > neighborHair.maxLength * 0.1f)
                    {
                        var pushVector = neighborHair.pushDirec * (neighborHair.pulling ? 0.7f : 0.4f) + Utils.XY(neighborHair.trans.InverseTransformPoint(touchPos) - neighborHair.trans.InverseTransformPoint(prevTouchPos)) * 0.2f;
                        pushVector.x *= 0.5f;
                        pushVector.y *= 0.8f;
                        var modifier = 0.1f;
                        // The weights run 0.1, 0.6 and then 1 for every later point, so point k
                        // moves pushVector * 0.045 * weight and the root end moves least.
                        for (var k = 1; k < neighborHair.hairPointsCount; k++)
                        {
                            neighborHair.p[k] += pushVector * 3f * 0.15f * modifier;
                            modifier = Mathf.Clamp01(modifier + 0.5f);
                        }
                        neighborHair.LimitLength();
                        neighborHair.UpdatePositions();
                    }
                }
            }
        }
        // The sound is armed only if it is not already pending and hair moved at more than 0.2
        // units per second. Pitch rises from 1 toward 2 at speed 10, so speed 5 gives 1.5.
        if (!_triggerActionSound)
        {
            float touchSpeed = (Vector2.Distance(prevTouchPos, touchPos) / action.deltaTime);
            if (didAffectHair && touchSpeed > 0.2f)
            {
                float t = touchSpeed / 10f;
                _soundPitch = Mathf.Lerp(1f, 2f, t);
                _triggerActionSound = true;
            }
        }
        character.characterHairs.hairUpdates = 10;
    }

    public bool Brush(Vector3 touchWorldPos, Vector3 prevTouchWorldPos, Hair hair, float deltaTime)
    {
        if (hair.isShaved)
        {
            return false;
        }

        var isAfro = hair.hairType == HairTypeEnum.Afro;
        Vector3 touchLocalPos = hair.trans.InverseTransformPoint(touchWorldPos);


        // The grab radius in hair space starts at 0.12. It widens to 0.5 for a hair held last
        // frame, so a held hair is hard to lose, and is multiplied by length above 1: length 2
        // gives 0.24, or 1.0 if held.
        var threshold = 0.12f;
        var startPointIndex = 0;
        if (hair.wasGrabbedLastFrame)
        {
            threshold = 0.5f;
        }
        if (hair.isBeard)
        {
            startPointIndex = 1;
        }
        float length = hair.length;
        if (length > 1f)
        {
            threshold *= length;
        }
        var closestDistance = threshold;
        var closestPoint = -1;
        for (var i = startPointIndex; i < hair.hairPointsCount; i++)
        {
            float dist = Vector2.Distance(hair.p[i], touchLocalPos);
            // Each index lowers the score by 0.018, which favours points toward the tip. A point
            // 0.25 away at index 10 scores 0.07 and wins over a point 0.1 away at index 0.
            float weightedDist = dist - 0.018f * i;
            if (dist < threshold)
            {
                hair.distances[i] = dist;
            }
            else
            {
                hair.distances[i] = threshold;
            }
            if (weightedDist < closestDistance)
            {
                closestDistance = dist;
                closestPoint = i;
            }
        }
        // With no point in reach, the hair is released and continues any remaining go-down motion.
        // Returning false tells Action that nothing was grabbed.
        if (closestPoint < 0)
        {
            hair.wasGrabbedLastFrame = false;
            if (hair.goDownFramesLeft > 0)
            {
                hair.UpdateHair();
            }
            return false;
        }
        if (isAfro)
        {
            closestPoint = 1;
        }
        // Grabbing the tip of a hair longer than 0.15 overwrites every other point's distance with
        // threshold * (1 - 0.1 j). BrushStraight's falloff then grows by 0.1 * threshold per point
        // from the root, so the whole hair drags, most strongly near the tip.
        if (closestPoint == hair.hairPointsCount - 1 && length > 0.15f)
        {
            for (var j = 0; j < hair.hairPointsCount - 1; j++)
            {
                hair.distances[j] = threshold - j * 0.1f * threshold;
            }
        }
        if (!hair.wasGrabbedLastFrame)
        {
            hair.grabbedTime = Game.time;
        }
        hair.wasGrabbedLastFrame = true;
        Vector3 prevTouchLocalPos = hair.trans.InverseTransformPoint(prevTouchWorldPos);
        var movementInLocalHairSpace = Utils.XY(touchLocalPos - prevTouchLocalPos);
        hair.deltaLocalTouch = movementInLocalHairSpace;
        hair.touchDownFrames = _touchDownFrames;

        AnimationCurveManager.CombHairCurve currentCombHairCurve =
            Game.Instance.curveManager.currentCombHairCurve;

        // Squared local movement advances hairMovementTime, which wraps below 1 so the comb curve
        // is sampled cyclically. A 0.1 move at deltaTime 0.016 adds 0.0064 divided by the curve
        // length.
        hair.hairMovementTime += (movementInLocalHairSpace.sqrMagnitude * deltaTime * 40.0f) / currentCombHairCurve.length;
        if (hair.hairMovementTime > 1f)
        {
            hair.hairMovementTime %= 1f;
        }
        float movementFactor = currentCombHairCurve.curve.Evaluate(hair.hairMovementTime);

        if (isAfro)
        {
            BrushAfro(hair, movementInLocalHairSpace, movementFactor, threshold, touchLocalPos);
        }
        else
        {
            BrushStraight(hair, movementInLocalHairSpace, movementFactor, threshold);
        }
        // The go-down frames are 5, plus the speed extra for non-afro hair, plus rand.Next(0,
        // frames / 2), whose upper bound is exclusive. So 5 frames gives 5 or 6 in total.
        if (hair.length > 0.2f)
        {
            var framesToGoDown = _framesToGoDown;
            if (hair.hairType != HairTypeEnum.Afro)
            {
                framesToGoDown += _extraFramesGoDownBasedOnTouch;
            }
            hair.goDownTotalFrames = (framesToGoDown + hair.rand.Next(0, framesToGoDown / 2));
        }
        return true;
    }

    private void BrushAfro(Hair hair, Vector2 movement, float movementFactor, float threshold, Vector3 localTouchPos)
    {
        var modifier = 0.1f;
        float hairMotion = movement.magnitude;
        for (var i = 1; i < hair.hairPointsCount; i++)
        {
            movement.y *= movementFactor;
            hair.p[i] += movement * 3f * 0.07f *
                         (modifier + (threshold - hair.distances[i] * 0.1f) / threshold *
                          0.3f);
            // The weight climbs fast toward the tip: 0.1, 1.1, 3 and 5.5 for points 1 to 4.
            // Meanwhile movement.y is multiplied by movementFactor once more at each point.
            modifier = Mathf.Clamp01(modifier + 0.5f) + i * i * 0.5f;
        }
        // Both sides share a budget of 30 steps. The search starts on the touch's side in local x
        // (Sign gives 1 at 0) and stops at a missing neighbour or one whose point 2 is over 0.2
        // world units away.
        int globalPointsToDrag = 30;
        Hair h = hair;
        int sideSearch = (int) Mathf.Sign(localTouchPos.x);
        if (hair.length > hair.maxLength * 0.1f)
        {
            for (var j = 0; j < 2; j++)
            {
                h = hair;
                if (j > 0)
                {
                    sideSearch *= -1;
                }
                for (; globalPointsToDrag > 0 && h != null; globalPointsToDrag--)
                {
                    Hair.NeighborInfo neighborInfo = sideSearch < 0 ? h.leftHairInfo : h.rightHairInfo;
                    if (neighborInfo != null)
                    {
                        float neighborDist = ((Vector2) (h.trans.TransformPoint(h.p[2]) - neighborInfo.h.trans.TransformPoint(neighborInfo.h.p[2]))).magnitude;
                        if (neighborDist > 0.2f)
                        {
                            break;
                        }
                        _neighborHairsToProcess++;
                        h = neighborInfo.h;
                        h.pushDirec = (_touchWorldPos - _prevTouchWorldPos).normalized * hairMotion;
                        h.pulling = j > 0;
                        h.neighbourHairUpdate = true;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }
        hair.LimitLength(1.01f);
        hair.UpdatePositions();
    }

    private void BrushStraight(Hair hair, Vector2 movement, float movementFactor, float threshold)
    {
        for (var i = 1; i < hair.hairPointsCount; i++)
        {
            movement.y *= movementFactor;
            // Falloff is zero at or beyond threshold. With threshold 0.12 and distance 0.02, the
            // offset is movement * 0.2.
            float falloff = threshold - hair.distances[i];
            var offset = movement * 2f * falloff;
            var alongHair = (hair.p[i] - hair.p[i - 1]).normalized;
            var acrossHair = new Vector2(-alongHair.y, alongHair.x);
            hair.deltaP[i] = new Vector2(Vector2.Dot(offset, acrossHair), Vector2.Dot(offset, alongHair));
            hair.p[i] += offset;
        }
        hair.LimitLength();
        hair.UpdatePositions();
    }
}
