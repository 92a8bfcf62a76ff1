/*
 * Moves a hair with the comb only when the hair lies in the comb's path, judged against the drag
 * direction rather than by distance alone. Afro hairs also shove their neighbours. Action builds a
 * smoothed direction pointing back along the drag, then calls CombHack on each hair matching
 * affectedHairLocationTypes. CombHack decides whether the hair is taken, records capped distances,
 * and moves it through BrushAfro or BrushStraight, which work like those in ToolBrush. Neighbours
 * that BrushAfro flags are pushed in Action's second pass. _prevTouchDir links one Action call to
 * the next and is zeroed by ActionStart.
 */
using System;
using UnityEngine;

/// <summary>
///     Classic comb tool. This tool can be tricky & hacky. Parts are copied from the brush tool script. Each hair
///     evaluates if they are close to the comb in a 'fake-directional' way, meaning they're added to the behind or in-front
///     layers of the comb based on if they are "behind" the comb, relative to where the comb is being due (the dragged
///     direction).
/// </summary>
public class ToolComb : Tool
{
    private int _neighborHairsToProcess;

    private Vector3 _touchWorldPos;
    private Vector3 _prevTouchWorldPos;
    private Vector2 _prevTouchDir;
    private int _extraFramesGoDownBasedOnTouch;
    private int _framesToGoDown;

    public override void ActionStart(STTouch touch, float deltaTime)
    {
        // The direction is zeroed at each new stroke so that the first Action does not blend with
        // the last stroke's direction.
        _prevTouchDir = Vector2.zero;
    }

    public override void Action(ToolAction action)
    {
        var didAffectHair = false;
        _touchWorldPos = action.touchWorldPos;
        _prevTouchWorldPos = action.prevTouchWorldPos;
        Vector2 prevTouchDir =
            (Vector2) (_prevTouchWorldPos - _touchWorldPos
            ).normalized;

        float deltaTime = action.deltaTime;

        // This blends last call's raw direction toward this call's by deltaTime * 3, so at 0.016
        // seconds it is 95.2% the old direction. On a stroke's first call _prevTouchDir is zero,
        // so touchDir is only 0.048 long.
        Vector2 touchDir = Vector2.Lerp(_prevTouchDir, prevTouchDir, deltaTime * 3f);
        _neighborHairsToProcess = 0;
        _framesToGoDown = 5;

        Vector2 touchDelta = _touchWorldPos - _prevTouchWorldPos;
        float magnitude = touchDelta.magnitude;
        _extraFramesGoDownBasedOnTouch =
            (int) Mathf.Lerp(0f, 10f, magnitude / deltaTime / 5f);

        for (var i = 0; i < character.characterHairs.hairCount; i++)
        {
            Hair hair = character.characterHairs.hairs[i];
            bool affectedHair = (hair.locationType & affectedHairLocationTypes) != 0;
            if (affectedHair && CombHack(_touchWorldPos, _prevTouchWorldPos, touchDir, hair, deltaTime))
            {
                didAffectHair = true;
            }
            hair.RemoveAttachedParticleAt(_touchWorldPos, -1);
        }
        // _didAffectHair is latched here and cleared only when the sound is armed, so a hit can
        // arm the sound on a later, faster frame.
        if (didAffectHair)
        {
            _pendingToApplySmartHair = false;
            _didAffectHair = true;
        }
        // This is the same second pass as in ToolBrush. Flagged hairs are unflagged and counted
        // down, and only unshaved afro hairs that CombHack did not take and that are longer than
        // 10% of maxLength are pushed.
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
                        var localPushVector = neighborHair.pushDirec * (neighborHair.pulling ? 0.7f : 0.4f) +
                                              Utils.XY(
                                                  neighborHair.trans.InverseTransformPoint(_touchWorldPos) -
                                                  neighborHair.trans.InverseTransformPoint(_prevTouchWorldPos)) * 0.2f;
                        localPushVector.x *= 0.5f;
                        localPushVector.y *= 0.8f;
                        var modifier = 0.1f;
                        for (var k = 1; k < neighborHair.hairPointsCount; k++)
                        {
                            neighborHair.p[k] += localPushVector * 3f * 0.15f * modifier;
                            modifier = Mathf.Clamp01(modifier + 0.5f);
                        }
                        neighborHair.LimitLength();
                        neighborHair.UpdatePositions();
                    }
                }
            }
        }
        if (!_triggerActionSound)
        {
            float touchSpeed = (Vector2.Distance(_prevTouchWorldPos, _touchWorldPos) / action.deltaTime);
            // The sound is armed above 0.5 units per second. Pitch climbs from 1 toward 4 at speed
            // 10, so speed 5 gives 2.5.
            if (_didAffectHair && touchSpeed > 0.5f)
            {
                _triggerActionSound = true;
                _didAffectHair = false;
                float t = touchSpeed / 10f;
                _soundPitch = Mathf.Lerp(1f, 4f, t);
            }
        }
        character.characterHairs.hairUpdates = 10;
        // The raw direction is stored rather than the blended one, so the next call blends toward
        // this frame's direction.
        _prevTouchDir = prevTouchDir;
    }

    public bool CombHack(Vector3 touchWorldPos, Vector3 prevTouchWorldPos, Vector2 touchDir, Hair hair,
        float deltaTime)
    {
        if (hair.isShaved)
        {
            return false;
        }

        var touchLocalPos = (Vector2) hair.trans.InverseTransformPoint(touchWorldPos);
        var touchDirLocal = (Vector2) hair.trans.InverseTransformDirection(touchDir);

        var isOpenToReceivingComb = false;
        const float combStickingDistance = 0.3f;
        // This is the starting reach for the distance caps. A hair held last frame can widen it to
        // 0.8 or 1 partway through the loop, which changes the caps for later points and the
        // falloff used when moving.
        var threshold = 0.75f;

        for (var i = 1; i < hair.hairPointsCount; i++)
        {
            float dist = Vector2.Distance(hair.p[i], touchLocalPos);
            if (dist < threshold)
            {
                hair.distances[i] = dist;
            }
            else
            {
                hair.distances[i] = threshold;
            }
            if (isOpenToReceivingComb)
            {
                continue;
            }
            Vector2 hairDirGoalTowardsTouchPoint = touchLocalPos - hair.p[i];
            // touchDirLocal points back along the drag, so a positive dot means the point lies
            // ahead of the comb. The 0.05 term adds 0.05 times its squared length, which makes
            // points level with the comb count as ahead.
            float towardsTouchDot = Vector2.Dot(touchDirLocal, hairDirGoalTowardsTouchPoint + touchDirLocal * 0.05f);
            // A hair held last frame stays taken while any point is ahead of the comb, at any
            // distance, or while a point behind it is within 0.3.
            if (hair.wasGrabbedLastFrame && towardsTouchDot > 0f)
            {
                threshold = 0.8f;
                isOpenToReceivingComb = true;
                continue;
            }
            if (hair.wasGrabbedLastFrame && towardsTouchDot < 0f && dist < combStickingDistance)
            {
                threshold = 1f;
                isOpenToReceivingComb = true;
                continue;
            }
            float angleToTouch = Vector2.Angle(touchDirLocal, hairDirGoalTowardsTouchPoint);

            
            // A hair not held last frame is taken only by a point ahead of the comb, within 0.36,
            // and at under 120 degrees to touchDirLocal.
            if (dist < combStickingDistance * 1.2f && towardsTouchDot > 0f && angleToTouch < 120f)
            {
                isOpenToReceivingComb = true;
                continue;
            }
        }
        if (isOpenToReceivingComb)
        {
            var isAfro = hair.hairType == HairTypeEnum.Afro;
            hair.wasGrabbedLastFrame = true;
            var prevTouchLocalPos = (Vector2) hair.trans.InverseTransformPoint(prevTouchWorldPos);
            Vector2 movementInHairSpace = touchLocalPos - prevTouchLocalPos;
            // The move is scaled by how far point 1 lies inside the threshold, times 0.1. With
            // threshold 0.75 and point 1 at 0.25, the factor is 0.05.
            hair.deltaLocalTouch = movementInHairSpace * (threshold - hair.distances[1]) * 0.1f;
            AnimationCurveManager.CombHairCurve currentCombHairCurve =
                Game.Instance.curveManager.currentCombHairCurve;

            hair.hairMovementTime +=
                (movementInHairSpace.sqrMagnitude * deltaTime * 40.0f) / currentCombHairCurve.length;
            if (hair.hairMovementTime > 1f)
            {
                hair.hairMovementTime %= 1f;
            }
            float movementFactor = currentCombHairCurve.curve.Evaluate(hair.hairMovementTime);
            if (isAfro)
            {
                BrushAfro(hair, movementInHairSpace, movementFactor, threshold, touchLocalPos);
            }
            else
            {
                BrushStraight(hair, movementInHairSpace, movementFactor, threshold);
            }
            if (hair.length > 0.2f)
            {
                var framesToGoDown = _framesToGoDown;
                if (hair.hairType != HairTypeEnum.Afro)
                {
                    framesToGoDown += _extraFramesGoDownBasedOnTouch;
                }
                hair.goDownTotalFrames =
                    (framesToGoDown + hair.rand.Next(0, framesToGoDown / 2));
            }
        }
        else
        {
            // A released hair resumes its go-down motion only when every recorded distance from
            // index 1 onward exceeds 0.3, so a hair the comb has just left while still near stays
            // put.
            hair.wasGrabbedLastFrame = false;
            if (hair.goDownFramesLeft > 0)
            {
                var minDistance = float.PositiveInfinity;
                for (var i = 1; i < hair.distances.Length; i++)
                {
                    if (hair.distances[i] < minDistance)
                    {
                        minDistance = hair.distances[i];
                    }
                }
                if (minDistance > combStickingDistance)
                {
                    hair.UpdateHair();
                }
            }
            return false;
        }
        return true;
    }

    private void BrushAfro(Hair hair, Vector2 movement, float movementFactor, float threshold, Vector3 localTouchPos)
    {
        float modifier = 0.1f;
        float hairMotion = movement.magnitude;
        for (var i = 1; i < hair.hairPointsCount; i++)
        {
            movement.y *= movementFactor;
            hair.p[i] += movement * 3f * 0.07f *
                         (modifier + (threshold - hair.distances[i] * 0.1f) / threshold * 0.3f);
            modifier = Mathf.Clamp01(modifier + 0.5f) + i * i * 0.5f;
        }
        // The neighbour search runs first on the touch's side in local x, then the other side,
        // sharing 30 steps and stopping at a gap over 0.2 world units. Each flagged hair raises
        // _neighborHairsToProcess for Action's second pass.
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
                        // This reads the drag from Action's fields, so Action must set
                        // _touchWorldPos and _prevTouchWorldPos before CombHack runs.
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
            // The comb's wider threshold spreads falloff further: threshold 0.75 and distance 0.25
            // give an offset of movement * 1.0.
            float falloff = threshold - hair.distances[i];
            Vector2 offset = movement * 2f * falloff;
            Vector2 alongHair = (hair.p[i] - hair.p[i - 1]).normalized;
            Vector2 acrossHair = new Vector2(-alongHair.y, alongHair.x);
            hair.deltaP[i] = new Vector2(Vector2.Dot(offset, acrossHair), Vector2.Dot(offset, alongHair));
            hair.p[i] += offset;
        }
        hair.LimitLength();
        hair.UpdatePositions();
    }
}
