/*
 * Spreads foam particles onto the character's hairs while a touch moves. Action checks whether the
 * touch has moved or waited long enough. It then visits hairs in order and places at most two
 * particles per call, each at the hair point nearest the touch. Hairs that get none lose a nearby
 * attached particle. Sound state set in Action is acted on later: ActionMainThread plays the start
 * sound once per stroke, and ActionEnd plays the end sound only if foam was placed during the
 * stroke. ActionStart must reset these flags and sources before each stroke.
 */
using UnityEngine;

public class ToolShavingFoam : Tool
{
    const float minTimeToFoam = 0.1f;
    const float minMovementToFoam = 0.1f;

    const int maxFoamPerFrame = 2;

    public HairAttachedParticleDescriptor particleDescriptor;

    [Header("Extra")]
    public SAEffect foamActionStartSound;
    public SAEffect foamActionEndSound;
    bool _playActionStartSound;
    bool _playActionEndSound;

    float _movementSinceLastPlacedParticle = 0f;
    float _timeSinceLastPlacedParticle = 0f;

    SASource _foamActionStartSource;
    SASource _foamActionEndSource;

    bool _hasActionSound;
    float _timeSinceLastPlayedActionSound;

    public override void Init()
    {
        base.Init();

        particleDescriptor.Init();

        _hasActionSound = toolActionSound != null;
    }

    public override void ActionStart(STTouch touch, float deltaTime)
    {
        // Starting just above minTimeToFoam lets the first Action of a stroke foam at once.
        _timeSinceLastPlacedParticle = minTimeToFoam + 0.01f;
        _timeSinceLastPlayedActionSound = 0f;

        _triggerActionSound = false;

        _playActionStartSound = false;
        _playActionEndSound = false;
        _foamActionStartSource = null;
        _foamActionEndSource = null;
    }

    public override void ActionEnd(STTouch touch, float deltaTime)
    {
        if (_playActionEndSound)
            _foamActionEndSource = AudioManager.PlayEffect(foamActionEndSound, AudioManager.GetPan(touch.Position.x), -1, -1);
    }

    public override void Action(ToolAction action)
    {
        bool didPlaceFoam = false;
        int foamLeft = maxFoamPerFrame;

        Vector3 actionWorldPos = action.touchWorldPos;

        _movementSinceLastPlacedParticle += (action.touchWorldPos - action.prevTouchWorldPos).magnitude;
        _timeSinceLastPlacedParticle += action.deltaTime;

        // Either trigger is enough: 0.1 world units of accumulated movement or 0.1 seconds since
        // the last placement. Movement resets only when foam is placed.
        if (_movementSinceLastPlacedParticle > minMovementToFoam || _timeSinceLastPlacedParticle > minTimeToFoam)
        {
            for (int i = 0; i < character.characterHairs.hairCount && foamLeft > 0; i++)
            {
                Hair hair = character.characterHairs.hairs[i];

                bool didPlaceFoamOnHair = Foam(hair, actionWorldPos);
                if (didPlaceFoamOnHair)
                {
                    didPlaceFoam = true;
                    foamLeft--;
                }

                //if we didn't place a particle attempt to remove one, Otherwise the quad might be perfectly unclickable but have a lot of old particles
                if (!didPlaceFoamOnHair)
                    hair.RemoveAttachedParticleAt(actionWorldPos, ~((int)particleDescriptor.particleType));
            }
        }

        if (didPlaceFoam)
        {
            _movementSinceLastPlacedParticle = 0f;

            if (_hasActionSound)
            {
                // With a tool action sound, triggers are spaced at least 0.15 seconds apart in
                // action time. Here the field holds the time of the last trigger.
                if (action.time > _timeSinceLastPlayedActionSound + 0.15f)
                {
                    _triggerActionSound = true;
                    _timeSinceLastPlayedActionSound = action.time;
                }
            }
            else
                _triggerActionSound = true;

            _timeSinceLastPlacedParticle = 0f;

            _playActionStartSound = true;
            _playActionEndSound = true;
        }
    }

    bool Foam(Hair hair, Vector3 touchWorldPos)
    {
        // A hair takes foam only when particleInfo is null and it has fewer than four attached
        // particles per hair point.
        if (hair.particleInfo == null && hair.attachedParticles.Count < (4 * hair.hairPointsCount))
        {
            Vector2 localPos = hair.trans.InverseTransformPoint(touchWorldPos);

            // Points are matched by Manhattan distance in the hair's local x/y, and only points
            // closer than 0.15 count.
            float closestPointDist = 0.15f;
            int closestPointIndex = -1;

            for (int i = 0; i < hair.customLineRenderer.points.Length; i++)
            {
                Vector3 point = hair.customLineRenderer.points[i].position;
                float dist = Mathf.Abs(point.x - localPos.x) + Mathf.Abs(point.y - localPos.y);

                if (dist < closestPointDist)
                {
                    closestPointDist = dist;
                    closestPointIndex = i;
                }
            }

            //Close point too far to point
            if (closestPointIndex < 0)
                return false;

            //if shaved - we don't have tip point due optimization with has no sense at such small length, so force it to the end of the shaved hair
            if (hair.isShaved)
                closestPointIndex = hair.hairPointsCount;

            if (closestPointIndex >= 0)
            {
                int hairPointIndex = closestPointIndex;

                // A shaved hair forces its index to hairPointsCount, which this clamp pulls back
                // to the last line-renderer point.
                if (hairPointIndex < 0)
                    hairPointIndex = 0;
                else if (hairPointIndex > hair.lengthOfLineRenderer - 1)
                    hairPointIndex = hair.lengthOfLineRenderer - 1;
                    
                //we need to check each attached particle. the hair ai doesn't care which particle but we care for visual reasons
                for (int i = 0; i < hair.attachedParticles.Count; i++)
                {
                    HairAttachedParticle particle = hair.attachedParticles[i];
                    if (particle.pointIndex == hairPointIndex)
                    {
                        particle.Bounce();
                        return false;
                    }
                }

                //from here on we want a new particle, no need to search for more
                int spritesInAxis = (int)Mathf.Sqrt(particleDescriptor.totalSpritesInTexture);
                float tileSize = 1f / spritesInAxis;

                int spriteIndex = particleDescriptor.spriteStart + ((hair.hairId + (int)(_perFrameRandom01 * particleDescriptor.spriteCount)) % particleDescriptor.spriteCount);

                //sprites in textures go from top right to to bottom left
                int p = particleDescriptor.totalSpritesInTexture - 1 - spriteIndex;
                int row = p / spritesInAxis;
                int column = spritesInAxis - 1 - (p - row * spritesInAxis);

                Vector4 uvCoords = new Vector4(
                    tileSize * column,
                    tileSize * row,
                    (tileSize * column) + tileSize,
                    (tileSize * row) + tileSize);

                hair.AddParticleAtIndex(hairPointIndex, uvCoords, particleDescriptor);

                return true;
            }
        }
        return false;
    }

    public override void ActionMainThread(ToolAction action)
    {
        base.ActionMainThread(action);

        // The start sound plays once per stroke, because the source stays set until the next
        // ActionStart clears it.
        if (_playActionStartSound && _foamActionStartSource == null)
        {
            _foamActionStartSource = AudioManager.PlayEffect(foamActionStartSound, AudioManager.GetPan(action.touch.Position.x), -1, -1);
            _playActionStartSound = false;
        }
    }
}
