/*
 * Braids the one hair a stroke first grabs. Its points are dragged with the touch, and each point
 * is pulled toward the previous one with a sideways step, which builds a zigzag. The hair's type
 * is then advanced through UpdateHairFactor. _closestHair locks onto one hair per stroke and is
 * cleared by ActionStart and ActionEnd. If a hair is still mid-braid when the touch lifts,
 * ActionEnd requests pending updates, and Tick keeps calling Braid on every flagged hair until
 * none remain, while also playing the size-matched loop sound.
 */
using System;
using UnityEngine;

/// <summary>
///     The braider. For this tool, we use curl & straighten as the base, but over-write some of their functionality.
///     This is becuase the curl tool essentially produces a braid-like effect, so this tool is slightly simpler.
/// </summary>
public class ToolBraider : ToolCurlStraightenFrizz
{
    public enum BraidSizeType { Small, Big }

    [Serializable]
    public class BraidTypeConfig
    {
        public float braidTypeUvOffset;
        public int braidTypeVariations;

        public BraidSizeType braidSizeType;
    }

    public BraidTypeConfig activeBraidType;
    public SAEffect smallSelectSound;
    public SAEffect bigSelectSound;
    public SAEffect braidStartSound;
    [NonSerialized] private float _braidLoopSoundTime = 0.2f;
    public SALoop braidSmallLoopSound;
    public SALoop braidBigLoopSound;
    private SASource _braidSmallLoopSource;
    private SASource _braidBigLoopSource;
    [NonSerialized] private float _braidSoundTimer;
    private ToolManager _toolManager;
    [NonSerialized] private float _touchPosX;
    private Hair _closestHair;
    private AnimationCurve _distanceMoveCurve;
    private bool _pendingBraids;

    public override void Init()
    {
        base.Init();

        transitionSpeed = 2.0f;
        hairFactorTarget = HairType.afroFactorToTransitionAt * 2;
        _pendingBraids = false;

        _braidSmallLoopSource = null;
        _braidBigLoopSource = null;
        // Game.Instance is only read in play mode, so Init can run outside it; _distanceMoveCurve
        // and _toolManager are not assigned in that case.
        if (Application.isPlaying)
        {
            _distanceMoveCurve = Game.Instance.curveManager.braidDistanceMoveCurve;
            _toolManager = Game.Instance.toolManager;
        }
    }

    public override void ActionStart(STTouch touch, float deltaTime)
    {
        _closestHair = null;
        AudioManager.PlayEffect(braidStartSound, AudioManager.GetPan(touch.Position.x));
    }

    public override void ActionEnd(STTouch touch, float deltaTime)
    {
        base.ActionEnd(touch, deltaTime);
        // A hair still flagged braidHair has not finished its type change, so Tick must keep
        // animating it after the finger lifts.
        if (_closestHair != null && _closestHair.braidHair)
        {
            _pendingBraids = true;
            _toolManager.RequestPendingUpdates(this);
        }
        _closestHair = null;
    }

    public override void Action(ToolAction action)
    {
        _triggerActionSound = true;
        if (action.touch != null)
        {
            _touchPosX = action.touch.Position.x;
        }
        // The hair is picked once per stroke. Each point's distance from that first touch is
        // stored and reused by Braid for the whole stroke, where it scales how far the point
        // follows the finger.
        if (_closestHair == null)
        {
            _closestHair = ClosestHairToTouch(action.touchWorldPos, 0.2f);
            if (_closestHair != null)
            {
                var touchLocalPos = (Vector2) _closestHair.trans.InverseTransformPoint(action.touchWorldPos);

                for (int i = 1; i < _closestHair.hairPointsCount; i++)
                {
                    _closestHair.distances[i] = Vector2.Distance(_closestHair.p[i], touchLocalPos);
                }
            }
        }

        if (_closestHair != null)
        {
            if (action.touch != null)
            {
                _closestHair.touchDownFrames = action.touch.FramesDown;
            }
            var prevTouchLocalPos = (Vector2) _closestHair.trans.InverseTransformPoint(action.prevTouchWorldPos);
            var touchLocalPos = (Vector2) _closestHair.trans.InverseTransformPoint(action.touchWorldPos);
            _closestHair.braidTouchWorldPos = action.touchWorldPos;
            Braid(touchLocalPos, prevTouchLocalPos, _closestHair, action.deltaTime, Game.time);
            if (_closestHair.hairType != HairTypeEnum.Braid)
            {
                _closestHair.braidHair = true;
                _braidSoundTimer = _braidLoopSoundTime;
                if (character.characterAnimation.CanPlayExpression(action.time))
                {
                    TriggerCharacterReactionExpression(0.3f, 0.1f);
                }
            }
        }
    }

    public void Braid(Vector3 touchLocalPos, Vector3 prevTouchLocalPos, Hair hair, float deltaTime, float time)
    {
        var distanceInThisFrame = (Vector2) (touchLocalPos - prevTouchLocalPos);
        // This is the progress of the braid animation, taken from frames held: 15 frames gives 0.5
        // and 30 gives 1. It drives the snap curve and, doubled, the animated width.
        float hairInterpolatedCurve = hair.touchDownFrames / 30.0f;
        float snapIntoPlaceForce = Game.Instance.curveManager.braidSnapStartCurve.Evaluate(hairInterpolatedCurve);

        // The sign is +1 when the hair center is at or right of the hair's point 1 in world x, and
        // -1 otherwise; it sets which way the zigzag steps turn.
        float hairForwardOrBackDirection = Mathf.Sign((character.characterHairs.hairCenterTrans.position - hair.trans.TransformPoint(hair.p[1])).x);

        // The walk runs from the tip down to point 1, so each point is pulled toward p[i-1] before
        // p[i-1] has moved in this call.
        for (var i = hair.hairPointsCount - 1; i > 0; i--)
        {
            // Each point follows the frame's touch movement plus half of it again scaled by the
            // distance curve, so a curve value of 1 moves a point 1.5 times the touch delta.
            hair.p[i] += distanceInThisFrame + distanceInThisFrame * 0.5F * _distanceMoveCurve.Evaluate(hair.distances[i]);

            // While hairInterpolatedCurve is < 1, we're not quite finished the animation of the braid. Below, we're changing the shape of the
            // hair as it's being 'put in' to the braid with a curve & randomisation.
            if (hairInterpolatedCurve < 1.0f && hair.hairType != HairTypeEnum.Braid)
            {
                if (i > 1)
                {
                    var randomRotate = hair.p[i-1] - hair.p[i-2];
                    // The previous segment is turned a quarter turn, with the side sign choosing
                    // the direction, and scaled by uniqueRandom01. Adding it to the target gives
                    // each point its sideways offset.
                    randomRotate = new Vector2((randomRotate.y * hairForwardOrBackDirection), (randomRotate.x * -hairForwardOrBackDirection)) * hair.uniqueRandom01;
                    hair.p[i] += ((hair.p[i - 1] + randomRotate) - hair.p[i]) * snapIntoPlaceForce * deltaTime;
                }

                if (i < 2)
                {
                    hair.p[i] += (hair.p[i - 1] - hair.p[i]) * snapIntoPlaceForce * deltaTime;
                }
            }

        }

        // While the hair is not yet of Braid type, its width animates with progress doubled. Once
        // it is Braid and hairTypeFactor is exactly 1, braidHair is cleared, which is what lets
        // Tick end pending updates.
        if (hair.hairType != HairTypeEnum.Braid)
        {
            hair.UpdateAnimatedWidth(hairInterpolatedCurve * 2.0f);
        } else if (hair.hairTypeFactor == 1.0f) {
            hair.braidHair = false;
        }

        hair.LimitLength();

        // The hair positions are updated here so the braiding animation shows while the hair type changes.
        hair.UpdatePositions();

        UpdateHairFactor(hair, deltaTime);
    }

    public override void Tick()
    {
        base.Tick();
        if (_pendingBraids)
        {
            Hair[] hairs = character.characterHairs.hairs;
            bool remainingHairsNeedBraiding = false;

            for (var i = 0; i < hairs.Length; i++)
            {
                Hair hair = hairs[i];
                if (hair != _closestHair && hair.braidHair)
                {
                    var touchLocalPos = (Vector2) hair.trans.InverseTransformPoint(hair.braidTouchWorldPos);
                    hair.touchDownFrames++;
                    // Current and previous positions are the same stored point, so the hair gets
                    // no drag here, only the snap and the type change. The incremented
                    // touchDownFrames keeps the progress rising.
                    Braid(touchLocalPos, touchLocalPos, hair, Game.deltaTime, Game.time);
                    remainingHairsNeedBraiding = hair.braidHair || remainingHairsNeedBraiding;
                }
            }
            if (!remainingHairsNeedBraiding)
            {
                _toolManager.FinishPendingUpdates(this);
                _pendingBraids = false;
            }
        }

        if (_braidSoundTimer > 0)
        {
            if (activeBraidType.braidSizeType == BraidSizeType.Small)
            {
                _braidSmallLoopSource = AudioManager.PlayLoop(braidSmallLoopSound, _braidSmallLoopSource,
                    AudioManager.GetPan(_touchPosX));
            }
            else
            {
                _braidBigLoopSource = AudioManager.PlayLoop(braidBigLoopSound, _braidBigLoopSource,
                    AudioManager.GetPan(_touchPosX));
            }
            _braidSoundTimer -= Time.deltaTime;
        }
    }

    protected override void OnHairPop(Hair hair)
    {
        // The variation index is the truncated product with braidTypeVariations, and each step
        // adds 0.03125 to the UV offset. With 4 variations and a value of 0.6, the index is 2 and
        // the offset is the base plus 0.0625.
        int braidVariety = (int) (_perFrameRandom01 * activeBraidType.braidTypeVariations);
        hair.customLineRenderer.hairTypeVarietyUVOffset =
            (activeBraidType.braidTypeUvOffset + (0.03125f * braidVariety));
    }
}
