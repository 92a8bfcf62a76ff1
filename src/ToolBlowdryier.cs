/*
 * Pushes every hair's points away from a touch that drifts slightly around the finger, strips
 * shampoo from each hair and dries wet hair. It also aims two particle systems from the touch
 * toward the character's head. Init creates those particle systems, and ActionMainThread moves and
 * starts them while ActionEnd stops them, so Init must run before any touch. _randomWorldOffset
 * carries its drift from one Action call to the next until Deselect zeroes it.
 */
using System;
using UnityEngine;

/// <summary>
///     The blow dryier, blows hair away from the touch and dries wet hair.
/// </summary>
public class ToolBlowdryier : Tool
{
    public ParticleSystem blowDryierBigParticlesPrefab;
    public ParticleSystem blowDryierSmallParticlesPrefab;
    public SAEffect blowdryierStartSound;
    public SAEffect blowdryierEndSound;

    private SASource _blowdryierStartSoundSource;

    private float _lastStartSoundTime;
    private ParticleSystem _mainParticles;
    private bool _playedStartSound;

    private Vector3 _randomWorldOffset = Vector3.zero;
    private ParticleSystem _secondaryParticles;


    public override void Init()
    {
        base.Init();
        _playedStartSound = false;
        _lastStartSoundTime = Time.time;
        _mainParticles =
            Game.Instance.particleEffectsManager.Instantiate(blowDryierBigParticlesPrefab);
        _secondaryParticles =
            Game.Instance.particleEffectsManager.Instantiate(blowDryierSmallParticlesPrefab);
    }

    public override void Deselect()
    {
        base.Deselect();
        _randomWorldOffset = Vector3.zero;
    }


    public override void ActionStart(STTouch touch, float deltaTime)
    {
        character.characterAnimation.ToolReactionLoop(ToolType.Blowdryier);
        // Within 0.3 seconds of the last start sound, or of Init (which also sets
        // _lastStartSoundTime), no start sound plays. _playedStartSound then stays false, so
        // ActionEnd plays no end sound either.
        if (Time.time - _lastStartSoundTime > 0.3f)
        {
            _blowdryierStartSoundSource = AudioManager.PlayEffect(blowdryierStartSound,
                AudioManager.GetPan(touch.Position.x), -1f, -1f);
            _playedStartSound = true;
            _lastStartSoundTime = Time.time;
        }
    }

    public override void Action(ToolAction action)
    {
        _triggerActionSound = true;

        Vector3 touchWorldPos = action.touchWorldPos;
        _randomWorldOffset.x += (_perFrameRandom01 - 0.5f) * 0.3f;
        _randomWorldOffset.y += (_perFrameRandom01 - 0.5f) * 0.3f;
        float deltaTime = action.deltaTime;
        // Once the drift's squared length passes 0.4 (length about 0.63) it is cut to 40%, which
        // keeps the blown point near the finger. For example, (0.5, 0.45) has squared length
        // 0.4525 and becomes (0.2, 0.18).
        if (_randomWorldOffset.sqrMagnitude > 0.4f)
        {
            _randomWorldOffset *= 0.4f;
        }
        Vector3 offsetTouchPos = touchWorldPos + _randomWorldOffset;
        for (var i = 0; i < character.characterHairs.hairCount; i++)
        {
            Blowdry(offsetTouchPos, character.characterHairs.hairs[i], deltaTime);
        }
        character.characterHairs.hairUpdates = 10;
    }

    public override void ActionMainThread(ToolAction action)
    {
        base.ActionMainThread(action);
        PositionParticleSystems(action.touchWorldPos);
    }

    public override void ActionEnd(STTouch touch, float deltaTime)
    {
        _triggerActionSound = false;
        if (_mainParticles.isPlaying)
        {
            _mainParticles.Stop();
        }
        if (_secondaryParticles.isPlaying)
        {
            _secondaryParticles.Stop();
        }
        character.characterAnimation.ToolReactionLoop(ToolType.None);
        // The end sound plays only for strokes whose ActionStart played a start sound. If that
        // start sound is still running, it is faded over 0.1 seconds instead of being cut.
        if (_playedStartSound)
        {
            if (!_blowdryierStartSoundSource.IsDone())
            {
                _blowdryierStartSoundSource.FadeOut(0.1f);
            }
            _playedStartSound = false;
            AudioManager.PlayEffect(blowdryierEndSound, AudioManager.GetPan(touch.Position.x), -1f, -1f);
        }
    }

    private void Blowdry(Vector3 touchWorldPos, Hair hair, float dt)
    {
        // This runs before the shaved check, so shaved hairs also lose shampoo.
        hair.shampooFactor = -0.1f;
        hair.RemoveAllShampooMovingAwayFrom(touchWorldPos);
        if (hair.isShaved)
        {
            return;
        }

        var touchLocalPos = (Vector2) hair.trans.InverseTransformPoint(touchWorldPos);
        // Point 0 never moves. Every other point moves straight away from the touch by 6 * dt /
        // distance, so near points move most: with dt 0.016, a point 0.5 away moves 0.192 and one
        // 2 away moves 0.048.
        for (var i = 1; i < hair.hairPointsCount; i++)
        {
            float distance = Vector2.Distance(hair.p[i], touchLocalPos);
            var towardsTouch = new Vector2(touchLocalPos.x - hair.p[i].x, touchLocalPos.y - hair.p[i].y);
            towardsTouch.Normalize();
            float modifierVap = 6 * dt;
            towardsTouch = modifierVap * towardsTouch / distance;
            hair.p[i] -= towardsTouch;
        }
        if (hair.wetFactor > 0f)
        {
            hair.wetFactor -= 0.8f * dt;
            hair.UpdateColors();
        }
        hair.LimitLength();
        hair.UpdatePositions();

        // Hairs longer than 0.2 get _perFrameRandom01 * 8 + 2 go-down frames, truncated, so a
        // value of 0.5 gives 6.
        if (hair.length > 0.2f)
        {
            hair.goDownTotalFrames = (int) (_perFrameRandom01 * 8f + 2f);
        }
    }

    private void PositionParticleSystems(Vector3 touchWorldPos)
    {
        var posAux = touchWorldPos;
        posAux.x = touchWorldPos.x + (_perFrameRandom01) * 0.6f - 0.15f;
        posAux.y = touchWorldPos.y + _perFrameRandom01 * 0.6f - 0.15f;

        _mainParticles.transform.position = new Vector3(touchWorldPos.x, touchWorldPos.y, 0.3f);
        _secondaryParticles.transform.position = _mainParticles.transform.position;

        Vector3 direc;
        Vector3 headPos = character.headCollider.transform.position;
        // Farther than 0.2 from the head collider, the spray aims from the touch at the head at 8
        // particles per second. Closer in, it aims from the jittered posAux at 20 per second.
        if (Vector2.Distance(touchWorldPos, headPos) > 0.2f)
        {
            direc = (headPos - touchWorldPos);
            _mainParticles.emissionRate = 8f;
        }
        else
        {
            direc = (headPos - posAux);
            _mainParticles.emissionRate = 20f;
        }
        // Atan2 gives the aim angle in radians, which is turned into degrees about z: a head
        // directly right of the touch gives 0 and one directly above gives 90. A further 90
        // degrees about y is then applied on top.
        var directionQuat = Quaternion.AngleAxis(
            180 * Mathf.Atan2(direc.y, direc.x) / Mathf.PI,
            new Vector3(0, 0, 1)
        );

        directionQuat *= Quaternion.AngleAxis(90f, new Vector3(0, 1, 0));
        directionQuat = Quaternion.Slerp(_mainParticles.transform.rotation, directionQuat, 1f);

        _mainParticles.transform.rotation = directionQuat;
        _secondaryParticles.transform.rotation = directionQuat;

        if (!_mainParticles.isPlaying)
        {
            _mainParticles.Play();
        }

        if (!_secondaryParticles.isPlaying)
        {
            _secondaryParticles.Play();
        }
    }
}
