/*
 * Razor tool that shaves or trims hair under the touch. Each Action call removes attached
 * particles at the touch and runs Razor on every hair of an affected location type. Near foam
 * particles the touch radius widens, and hairs are then shaved at the root or cut through ToolCut.
 * Action also decides which sound to queue, and ActionMainThread plays the foam-removal sound,
 * limited by the one-shot penalty time set in Select.
 */
using UnityEngine;

public class ToolRazor : Tool
{
	[Header("Extra")]
	public SAEffect foamRemoveSound;

	private SASource _foamRemoveSource;

	private bool _playRemoveWithFoamSound;

	private bool _firstFrame;

	public override void Select()
	{
		base.Select();
		_oneShotSoundPenaltyTime = 0.05f;
		_firstFrame = true;
	}

	public override void Deselect()
	{
		base.Deselect();
	}

	public override void Action(ToolAction action)
	{
		Vector3 touchWorldPos = action.touchWorldPos;
		float deltaTime = action.deltaTime;
		// Checked once per call before any particle is removed, so the answer reflects the touch
		// before this call's removals.
		bool extraCuttingDueToFoamParticle = Game.Instance.hairAttachedParticlesManager.PositionWillRemoveParticle(touchWorldPos);
		for (int i = 0; i < character.characterHairs.hairCount; i++)
		{
			Hair hair = character.characterHairs.hairs[i];
			hair.RemoveAttachedParticleAt(touchWorldPos);
			bool isAffected = (hair.locationType & affectedHairLocationTypes) != HairLocationType.None;
			bool didRazorHair = false;
			if (isAffected && Razor(touchWorldPos, action.prevTouchWorldPos, hair, deltaTime, extraCuttingDueToFoamParticle))
			{
				didRazorHair = true;
			}
			if (didRazorHair)
			{
				_didAffectHair = true;
			}
		}
		if (_didAffectHair)
		{
			_pendingToApplySmartHair = false;
		}
		// A sound is queued only when the touch moves faster than 0.1 world units per second over
		// affected hair. Clearing _didAffectHair here also decides whether ActionEnd triggers the
		// reaction.
		if (!_triggerActionSound)
		{
			float touchSpeed = Vector2.Distance(touchWorldPos, action.prevTouchWorldPos) / deltaTime;
			if (_didAffectHair && touchSpeed > 0.1f)
			{
				if (extraCuttingDueToFoamParticle)
				{
					_playRemoveWithFoamSound = true;
				}
				else
				{
					_triggerActionSound = true;
				}
				_didAffectHair = false;
			}
		}
		_firstFrame = false;
	}

	public override void ActionEnd(STTouch touch, float deltaTime)
	{
		if (_didAffectHair)
		{
			TriggerCharacterReactionExpression(0.7f);
		}
		_playRemoveWithFoamSound = false;
	}

	public bool Razor(Vector3 touchWorldPos, Vector3 prevTouchWorldPos, Hair hair, float deltaTime, bool extraCuttingDueToFoamParticle = false)
	{
		if (hair.customLineRenderer.isInvisible)
		{
			return false;
		}
		Vector2 localTouchPos = hair.trans.InverseTransformPoint(touchWorldPos);
		// The radius is 0.05, or 0.2 near foam, and the loop takes the first point within it, not
		// the nearest.
		float closestDist = !extraCuttingDueToFoamParticle ? 0.05f : 0.2f;
		int closestPointIndex = -1;
		for (int i = 0; i < hair.hairPointsCount; i++)
		{
			float dist = Vector2.Distance(hair.p[i], localTouchPos);
			if (dist < closestDist)
			{
				closestDist = dist;
				closestPointIndex = i;
				break;
			}
		}
		if (closestPointIndex < 0)
		{
			return false;
		}
		float particleRoll = 1f;
		if (hair.length >= 0.08f && !hair.isShaved && !extraCuttingDueToFoamParticle)
		{
			// Trims spawn a particle only when this roll exceeds 0.95, while the shave and foam
			// paths keep 1 and always spawn one.
			particleRoll = _perFrameRandom01;
			if (!hair.wasGrabbedLastFrame)
			{
				// Length drops 0.049 per trim, and falling below 0.08 snaps it to 0.07 and resets
				// its type; for example, 0.10 becomes 0.051 and then 0.07.
				hair.length -= 0.049f;
				if (hair.length < 0.08f)
				{
					hair.length = 0.07f;
					hair.ResetHair();
					hair.hairTypeFactor = 0f;
					hair.hairType = HairTypeEnum.Straight;
					hair.wetFactor = 0f;
				}
				hair.UpdateShadowDueToLengthChange();
				// Marking the hair as grabbed makes later calls skip the trim until that flag is
				// cleared.
				hair.wasGrabbedLastFrame = true;
				hair.CutOffHairFromIndex(Vector3.zero, hair.lengthOfLineRenderer - 6);
			}
			hair.UpdateHairTypeBasedOnCut();
			hair.LimitLength(1f);
			hair.UpdatePositions();
		}
		else if (!extraCuttingDueToFoamParticle || closestPointIndex < 2)
		{
			hair.UpdateHairTypeBasedOnCut();
			hair.CutOffHairFromIndex(Vector3.zero, 0);
			hair.TryRemoveAccessoriesAboveIndex(0);
			hair.isShaved = true;
			hair.shaveFactor = 0f;
			hair.length = 0.08f;
			hair.wetFactor = 0f;
			hair.ResetHair();
			hair.LimitLength(1f);
			hair.UpdateShadowDueToLengthChange();
			hair.customLineRenderer.isInvisible = true;
			hair.customLineRenderer.SetShavedFrame(0);
			hair.UpdatePositions();
		}
		else
		{
			ToolCut.Cut(touchWorldPos, prevTouchWorldPos, deltaTime, hair, false);
		}
		if (particleRoll > 0.95f)
		{
			// The particle spawns within ±0.1 of the touch in hair-local x and y.
			Vector3 position = new Vector3(localTouchPos.x + _perFrameRandom01 * 0.2f - 0.1f, localTouchPos.y + _perFrameRandom01 * 0.2f - 0.1f);
			hair.PlayParticleSystemAtPosition(hair.trans.TransformPoint(position));
		}
		return true;
	}

	public override void ActionMainThread(ToolAction action)
	{
		base.ActionMainThread(action);
		if (_foamRemoveSource == null)
		{
			// The foam sound plays only when no foam sound is active and the penalty time has
			// passed since the last one-shot sound.
			if (_playRemoveWithFoamSound && Time.time > _lastTimePlayedOneShotSound + _oneShotSoundPenaltyTime)
			{
				_foamRemoveSource = AudioManager.PlayEffect(foamRemoveSound, AudioManager.GetPan(action.touch.Position.x));
				_lastTimePlayedOneShotSound = Time.time;
				_playRemoveWithFoamSound = false;
			}
		}
		else if (_foamRemoveSource.IsDone())
		{
			_playRemoveWithFoamSound = false;
			_foamRemoveSource = null;
		}
	}
}
