/*
 * Lets a grabbed shower handle soak the hairs beneath its x position. Action runs only while
 * showerHandleGrabbed is set. It wets and pulls down every hair point near the handle's x, then
 * asks for ten hair updates. ActionMainThread plays the head reaction and the water loop while the
 * handle's x lies within the widened head collider. ActionEnd stops the reaction and plays the
 * release sound.
 */
using UnityEngine;

public class ToolShower : Tool
{
    public SALoop waterHittingHeadLoop;
    public SAEffect showerHandleReleaseSound;
    public SAEffect showerHandleReleaseBounceSound;
    SASource _watterHittingHeadSource;

    public AnimationCurve showerHandleAccelerationCurve;

    [System.NonSerialized]
    public bool showerHandleGrabbed;
    [System.NonSerialized]
    public Vector3 showerHandlePosition;

    Vector3 _touchWorldPos;

    bool _hitingHead;
    float _headColliderWidth;

    public override void Init()
    {
        base.Init();

        // The head counts as hit within 1.3 times the collider's half-width on either side of the
        // character.
        _headColliderWidth = character.headCollider.bounds.extents.x * 1.3f;
    }

    public override void Action(ToolAction action)
    {
        if (!showerHandleGrabbed)
            return;

        _touchWorldPos = action.touchWorldPos;

        for (int i = 0; i < character.characterHairs.hairCount; i++)
            Shower(showerHandlePosition, action.deltaTime, character.characterHairs.hairs[i]);

        _triggerActionSound = true;
        character.characterHairs.hairUpdates = 10;
    }

    public override void ActionMainThread(ToolAction action)
    {
        if (showerHandleGrabbed)
        {
            // Only horizontal distance is compared, so the handle's height does not matter.
            bool isHitingHead = Mathf.Abs(showerHandlePosition.x - character.transform.position.x) <= _headColliderWidth;

            if (isHitingHead)
            {
                _hitingHead = true;

                character.characterAnimation.ToolReactionLoop(ToolType.Shower);
                _watterHittingHeadSource = _simplyAudio.PlayLoop(waterHittingHeadLoop, _watterHittingHeadSource, _touchWorldPos);
            }
            else
            {
                _hitingHead = false;

                character.characterAnimation.ToolReactionLoop(ToolType.None);
            }
        }

        base.ActionMainThread(action);
    }

    public override void ActionEnd(STTouch touch, float deltaTime)
    {
        if (_hitingHead)
        {
            _hitingHead = false;

            character.characterAnimation.ToolReactionLoop(ToolType.None);
        }

        _simplyAudio.PlayEffect(showerHandleReleaseSound, _touchWorldPos);
    }

    void Shower(Vector3 touchWorldPos, float deltaTime, Hair hair)
    {
        bool didAction = false;
        // Segments are walked from the hair root outward. A point is affected when the handle x is
        // within 0.2 of it or lies between it and the previous point.
        Vector2 prevPoint = hair.trans.position;
        for (int i = 1; i < hair.hairPointsCount; i++)
        {
            Vector2 currentPoint = hair.trans.TransformPoint(hair.p[i]);

            float dist = Mathf.Abs(touchWorldPos.x - currentPoint.x);
            bool isAtItsPosition = (prevPoint.x >= touchWorldPos.x && touchWorldPos.x >= currentPoint.x)
                                        || (currentPoint.x >= touchWorldPos.x && touchWorldPos.x >= prevPoint.x);

            if (dist < 0.2f || isAtItsPosition)
            {
                if (!hair.isShaved)
                {
                    hair.wetFactor += 0.8f * 0.06f * deltaTime;

                    // The downward pull grows with the point index and the hair length. Example:
                    // point 3 of a hair with length 1 at deltaTime 0.02 drops 3×1.2×0.02 = 0.072
                    // units.
                    currentPoint.y -= i * 1.2f * deltaTime * hair.length;

                    hair.p[i] = hair.trans.InverseTransformPoint(currentPoint);
                    hair.deltaP[i] = Vector3.down;

                    hair.touchDownFrames = 10;
                    hair.goDownTotalFrames = 10;
                }
                // Shaved hairs are not moved, but they still count as showered, so their shampoo
                // is cleared too.
                didAction = true;
            }

            prevPoint = currentPoint;
        }

        if (didAction)
        {
            hair.shampooFactor = -0.1f;
            hair.RemoveAllShampooMovingAwayFrom(Vector3.zero);
            hair.UpdateColors();
            hair.LimitLength(1f);
            hair.UpdatePositions();
        }
    }

    public void PlayReleaseSound(float velocityVolume)
    {
        // The bounce sound plays at most once per select, because the flag is cleared here.
        if (_playedSelectSound)
        {
            _playedSelectSound = false;
            AudioManager.PlayEffect(showerHandleReleaseBounceSound, 0.3f, velocityVolume, -1);
        }
    }
}
