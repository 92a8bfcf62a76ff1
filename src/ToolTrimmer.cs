/*
 * Trims hairs under the touch while driving a buzzing loop. Action runs Trim on each hair whose
 * location type matches the tool's mask. Trim shaves a hair to a stub when the touch is near its
 * root, and otherwise hands it to ToolCut.Cut. Action also counts cuts to fire a character
 * reaction and keeps the buzz sound alive for 20 calls after the last cut. ActionMainThread then
 * moves the loop's volume and pitch toward targets set by Action and by whether the touch is
 * moving.
 */
using UnityEngine;

public class ToolTrimmer : Tool
{
    public SALoop trimmerBuzzSound;
    public SAEffect trimmerBuzzStartSound;

    SASource _buzzSoundSource;
    float _buzzVolume;
    float _buzzPitch;

    float _hairCutPitchTarget;

    float _notMovingTouchPitchTarget;

    int _soundFramesLeft;

    int _cutoffCountTillReaction;
    int _cutoffsNeededForReaction;

    public override void Select()
    {
        // Buzz state is reset only on a fresh selection, so selecting again while already selected
        // keeps the current volume and pitch.
        if (!_isSelected)
        {
            _buzzVolume = 0f;
            _buzzPitch = 1f;

            _hairCutPitchTarget = 1f;
        }

        base.Select();
    }

    public override void Deselect()
    {
        base.Deselect();

        _soundFramesLeft = 0;
    }

    public override void ActionStart(STTouch touch, float deltaTime)
    {
        _soundFramesLeft = 0;

        // Random.Range with integers excludes the upper bound, so one to three cuts are needed
        // before the reaction can fire.
        _cutoffsNeededForReaction = Random.Range(1, 4);

        _notMovingTouchPitchTarget = 1f;

        AudioManager.PlayEffect(trimmerBuzzStartSound, 0.1f, -1, -1);
    }

    public override void Action(ToolAction action)
    {
        Vector3 actionWorldPos = action.touchWorldPos;
        Vector3 prevActionWorldPos = action.prevTouchWorldPos;
        float deltaTime = action.deltaTime;

        bool didCut = false;

        ToolCut.cutoffs = 0;
        int cutHairsCount = 0;

        for (int i = 0; i < character.characterHairs.hairCount; i++)
        {
            Hair hair = character.characterHairs.hairs[i];

            bool isHairSelectedType = (hair.locationType & affectedHairLocationTypes) != 0;

            if (isHairSelectedType && Trim(actionWorldPos, prevActionWorldPos, hair, deltaTime))
            {
                didCut = true;
                cutHairsCount++;
            }

            // The mask has every bit set, so attached particles under the touch are removed
            // whatever their type.
            hair.RemoveAttachedParticleAt(actionWorldPos, ~0);
        }

        if (didCut)
        {
            _pendingToApplySmartHair = false;
            _didAffectHair = true;
            _soundFramesLeft = 20;

            _cutoffCountTillReaction += cutHairsCount;

            _hairCutPitchTarget = 0.8f;
            _notMovingTouchPitchTarget = _hairCutPitchTarget;

            // The counter keeps growing while expressions are blocked, and a larger count gives a
            // larger reaction value (0.1 per cut).
            if (character.characterAnimation.CanPlayExpression(action.time) && _cutoffCountTillReaction > _cutoffsNeededForReaction)
            {
                TriggerCharacterReactionExpression(1f, 0.1f * _cutoffCountTillReaction);
                _cutoffCountTillReaction = 0;
            }
        }
        else
        {
            _hairCutPitchTarget = 1f;
            _notMovingTouchPitchTarget = _hairCutPitchTarget;
        }

        // While frames remain the sound is kept on, and it switches off once the countdown reaches
        // zero.
        if (_soundFramesLeft > 0)
            _triggerActionSound = true;
        else if (_soundFramesLeft <= 0)
            _triggerActionSound = false;

        if (_soundFramesLeft > 0)
            _soundFramesLeft--;
    }

    bool Trim(Vector3 touchWorldPos, Vector3 prevTouchWorldPos, Hair hair, float deltaTime)
    {
        if (hair.isShaved)
            return false;

        Vector3 localPos = hair.trans.InverseTransformPoint(touchWorldPos);

        float distance = Vector2.Distance(hair.p[0], localPos);

        // A touch within 0.07 of the root point shaves the whole hair instead of cutting it at a
        // crossing.
        if (distance < 0.07f)
        {
            Vector3 hairSpaceCutDir = hair.trans.localToWorldMatrix.MultiplyVector(Vector3.right);
            hairSpaceCutDir.Normalize();
            Vector3 cutSpaceVel = (touchWorldPos - prevTouchWorldPos) / deltaTime;
            float velMag = cutSpaceVel.magnitude;

            // Throw strength is at least 0.1, plus 0.5 to 2.5 from the per-frame random value.
            // Example: a touch speed of 0.05 gives 0.6 to 2.6. The cut piece goes against the
            // touch along the hair's right axis, and upward by the touch speed.
            float throwForce = Mathf.Max(velMag, 0.1f);
            throwForce += 0.5f + (_perFrameRandom01 * 2f);

            Vector3 dir =
            (
                (Vector3.Dot((-cutSpaceVel.normalized) * throwForce, hairSpaceCutDir) * hairSpaceCutDir) +
                (hair.trans.localToWorldMatrix.MultiplyVector(Vector3.up) * velMag)
            ) * 1;

            dir.z = 0;

            hair.CutOffHairFromIndex(dir, 0);

            hair.length = 0.08f;

            hair.customLineRenderer.width = hair.baseWidth;
            hair.isShaved = true;
            hair.shaveFactor = 0f;

            // The stub is rebuilt as a straight line from the root toward local (0, 1), scaled by
            // the new length of 0.08.
            hair.p[hair.hairPointsCount - 1] = new Vector3(0f, 1f);
            Vector2 subtracted = hair.p[hair.hairPointsCount - 1] - hair.p[0];

            for (int i = 1; i < hair.hairPointsCount - 1; i++)
                hair.p[i] = subtracted * (i * 0.33f * hair.length); //Hardcoded 0.33 because we have 4 points which makes the length devided from 3. NOT GOOD!

            hair.LimitLength(1f);

            hair.UpdateHairTypeBasedOnCut();
            hair.UpdateShadowDueToLengthChange();
            hair.UpdateVisualsBasedOnHairTypeFactor(false);

            hair.UpdatePositions();

            hair.wetFactor = 0f;
            hair.shampooFactor = -1f;
            hair.UpdateColors();
            hair.PlayParticleSystemAtPosition(hair.trans.position);

            //Removes stuff above this index if the hair is shorter then it's attached to.
            //so accessories etc will not stick to it
            hair.TryRemoveAccessoriesAboveIndex(0);

            return true;
        }

        return ToolCut.Cut(touchWorldPos, prevTouchWorldPos, deltaTime, hair, false);
    }

    public override void ActionMainThread(ToolAction action)
    {
        base.ActionMainThread(action);

        _buzzSoundSource = AudioManager.PlayLoop(trimmerBuzzSound, _buzzSoundSource, AudioManager.GetPan(action.touch.Position.x), _buzzVolume, _buzzPitch);

        if (_buzzSoundSource != null)
        {
            _buzzSoundSource.LoopBaseVolume = _buzzVolume;

            // Movement counts when the squared displacement is above 0.001, about 0.032 world
            // units.
            if (Vector3.SqrMagnitude(action.touchWorldPos - action.prevTouchWorldPos) > 0.001f)
            {
                // While moving, volume rises by 2 per second up to 0.7, and pitch drifts toward
                // 0.8 after a cut or toward 1 otherwise.
                _buzzVolume = Mathf.Min(_buzzVolume + Time.deltaTime * 2f, 0.7f);

                _buzzPitch = Mathf.Lerp(_buzzPitch, _hairCutPitchTarget, 4f * Time.deltaTime);
            }
            else
            {
                // When still, volume settles toward 0.6 and the pitch target slides toward 0.9.
                // Resetting the cut pitch makes the next movement start again from normal pitch
                // unless a cut lowers it.
                _buzzVolume = Mathf.Lerp(_buzzVolume, 0.6f, Time.deltaTime * 4f);

                _buzzPitch = Mathf.Lerp(_buzzPitch, _notMovingTouchPitchTarget, 4f * Time.deltaTime);
                _notMovingTouchPitchTarget = Mathf.MoveTowards(_notMovingTouchPitchTarget, 0.9f, Time.deltaTime * 2f);

                _hairCutPitchTarget = 1f;
            }
        }
    }
}
