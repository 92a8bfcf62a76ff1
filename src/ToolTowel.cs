/*
 * Drags and dries hairs near the touch. Action runs Comb on every hair. Comb finds the hair point
 * closest to the touch, dries and clears shampoo from that hair, and moves each point by the touch
 * delta weighted by how close it is. ActionMainThread then plays the towel reaction while any hair
 * was rubbed fast enough to trigger the action sound, and ActionEnd stops it. _didTowel carries
 * that result from Action to the main-thread call.
 */
using UnityEngine;

public class ToolTowel : Tool
{
    int _touchDownFrames;

    bool _didTowel;

    public override void Action(ToolAction action)
    {
        if (action.touch == null)
        {
            return;
        }

        _touchDownFrames = action.touch.FramesDown;

        bool didComb = false;
        for (int i = 0; i < character.characterHairs.hairCount; i++)
        {
            if (Comb(action.touchWorldPos, action.prevTouchWorldPos, action.deltaTime, character.characterHairs.hairs[i]))
                didComb = true;
        }

        if (!_triggerActionSound)
        {
            // Speed is world distance per second. Sound needs both contact and a speed above
            // 0.002.
            float speed = Vector2.Distance(action.prevTouchWorldPos, action.touchWorldPos) / action.deltaTime;

            if (didComb && speed > 0.002f)
                _triggerActionSound = true;
        }

        _didTowel = _triggerActionSound;

        character.characterHairs.hairUpdates = 10;
    }

    bool Comb(Vector3 touchWorldPos, Vector3 prevTouchWorldPos, float dt, Hair hair)
    {
        Vector2 touchHairSpacePos = hair.trans.InverseTransformPoint(touchWorldPos);

        const float defaultMaxDistance = 0.3f;
        // The grab radius grows with contact and length. Example: a hair grabbed last frame with
        // length 3 gets 0.3×2×1.5 = 0.9.
        float maxDistance = defaultMaxDistance;

        if (hair.wasGrabbedLastFrame)
            maxDistance = defaultMaxDistance * 2;

        if (hair.length > 1f)
            maxDistance *= hair.length * 0.5f;

        float minDist = maxDistance;
        int minIndex = -1;

        for (int i = 0; i < hair.hairPointsCount; i++)
        {
            float distance = Vector2.Distance(hair.p[i], touchHairSpacePos);

            // Stored distances are capped at the radius, so points outside it get zero weight in
            // the drag loop below.
            if (distance < maxDistance)
                hair.distances[i] = distance;
            else
                hair.distances[i] = maxDistance;

            if (distance < minDist)
            {
                minDist = distance;
                minIndex = i;
            }
        }

        //Touching faraway
        if (minIndex < 0)
        {
            hair.wasGrabbedLastFrame = false;

            if (hair.goDownFramesLeft > 0)
                hair.UpdateHair();

            return false;
        }

        hair.wetFactor -= 0.12f * dt;
        hair.shampooFactor = -0.1f;
        hair.RemoveAllShampooMovingAwayFrom(Vector3.zero);
        hair.UpdateColors();

        if (hair.isShaved)
            return true;

        // When the tip is nearest on a longer hair, the weights are overwritten to rise toward the
        // tip (weight i×0.1×radius), so the hair is pulled mainly from its end.
        if (minIndex == hair.hairPointsCount - 1 && hair.length > 0.15f)
            for (int i = 0; i < hair.hairPointsCount - 1; i++)
                hair.distances[i] = maxDistance - (i * 0.1f * maxDistance);

        if (!hair.wasGrabbedLastFrame)
            hair.grabbedTime = Game.time;

        hair.wasGrabbedLastFrame = true;

        Vector2 oldTouchHairSpacePos = hair.trans.InverseTransformPoint(prevTouchWorldPos);

        Vector2 delta = touchHairSpacePos - oldTouchHairSpacePos;

        hair.deltaLocalTouch = delta;
        hair.touchDownFrames = _touchDownFrames;

        for (int i = 1; i < hair.hairPointsCount; i++)
        {
            // Closer points move more: each moves by three times the touch delta times (radius −
            // distance). deltaP holds that move expressed along and across the segment's
            // direction.
            float distance = maxDistance - hair.distances[i];
            Vector2 xDelta = delta * 3 * distance;

            Vector2 currectXDir = (hair.p[i] - hair.p[i - 1]).normalized;
            Vector2 currectYDir = new Vector2(-currectXDir.y, currectXDir.x);
            hair.deltaP[i] = 0.5f * new Vector2(Vector2.Dot(xDelta, currectYDir), Vector2.Dot(xDelta, currectXDir));

            hair.p[i] += xDelta;
        }

        hair.LimitLength(1f);
        hair.UpdatePositions();

        if (hair.length > 0.2f)
        {
            // Afro hairs hang for 2 to 4 frames, and other types for 10 to 20, from the per-frame
            // random value.
            int hungScale = hair.hairType == HairTypeEnum.Afro ? 2 : 10;
            hair.goDownTotalFrames = (int)((_perFrameRandom01 * hungScale) + hungScale);
        }
        return true;
    }

    public override void ActionMainThread(ToolAction action)
    {
        base.ActionMainThread(action);

        if (_didTowel)
            character.characterAnimation.ToolReactionLoop(ToolType.Towel);
        else
            character.characterAnimation.ToolReactionLoop(ToolType.None);
    }

    public override void ActionEnd(STTouch touch, float deltaTime)
    {
        base.ActionEnd(touch, deltaTime);

        character.characterAnimation.ToolReactionLoop(ToolType.None);
    }
}
