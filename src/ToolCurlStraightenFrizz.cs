/*
 * Drives a touch-dragged tool that moves each touched, unshaved hair's type factor toward a
 * configured target type and factor. Action visits every hair of the character, and DoAction
 * accepts a hair if any of its points lies within grab range of the touch. UpdateHairFactor then
 * advances the transition, switches the hair type and starts pop transitions at thresholds. Hairs
 * that finish are bounced, and the frame's outcome sets the action sound pitch.
 */
using System;
using UnityEngine;

public class ToolCurlStraightenFrizz : Tool
{
	public HairTypeEnum hairTypeTarget;

	public float hairFactorTarget;

	/// <summary>
	/// Set by UpdateHairFactor when any hair completes its transition during the current Action
	/// call; cleared at the start of each call.
	/// </summary>
	private bool _bouncedHair;

	/// <summary>
	/// Scales the factor step in UpdateHairFactor; not serialized, so it stays 1 unless code
	/// changes it.
	/// </summary>
	[NonSerialized]
	public float transitionSpeed = 1f;

	public override void Deselect()
	{
		base.Deselect();
	}

	public override void ActionEnd(STTouch touch, float deltaTime)
	{
		_triggerActionSound = false;
	}

	public override void Action(Tool.ToolAction action)
	{
		Vector3 touchWorldPos = action.touchWorldPos;
		float deltaTime = action.deltaTime;
		_didAffectHair = false;
		_bouncedHair = false;
		for (int i = 0; i < character.characterHairs.hairCount; i++)
		{
			if (DoAction(touchWorldPos, character.characterHairs.hairs[i], deltaTime))
			{
				_didAffectHair = true;
			}
		}
		// The sound is flagged every frame, and only the target pitch differs: 1.15 if hair
		// changed, 0.95 if hair only bounced, 0.7 otherwise.
		_triggerActionSound = true;
		float targetPitch = 0.7f;
		float pitchLerpSpeed = 4f;
		if (_didAffectHair)
		{
			pitchLerpSpeed = 8f;
			targetPitch = 1.15f;
		}
		else if (_bouncedHair)
		{
			pitchLerpSpeed = 6f;
			targetPitch = 0.95f;
		}
		// Eases toward the target pitch rather than jumping; the faster rate applies when hair is
		// changing.
		_soundPitch = Mathf.Lerp(_soundPitch, targetPitch, pitchLerpSpeed * Game.deltaTime);
	}

	protected bool DoAction(Vector3 touchWorldPos, Hair hair, float deltaTime)
	{
		if (hair.isShaved)
		{
			return false;
		}
		Vector2 localTouchPos = hair.trans.InverseTransformPoint(touchWorldPos);
		// The touch must come within 0.2 local units of a hair point, or 0.4 for a hair grabbed
		// last frame, so a hair already being worked keeps being caught.
		float grabDist = 0.2f;
		if (hair.wasGrabbedLastFrame)
		{
			grabDist = 0.4f;
		}
		int grabbedPointIndex = -1;
		for (int i = 0; i < hair.hairPointsCount; i++)
		{
			float dist = Vector2.Distance(hair.p[i], localTouchPos);
			if (dist < grabDist)
			{
				grabbedPointIndex = i;
				break;
			}
		}
		if (grabbedPointIndex < 0)
		{
			return false;
		}
		hair.wasGrabbedLastFrame = true;
		// True while the hair is still transitioning, false once it reaches its end state.
		return UpdateHairFactor(hair, deltaTime);
	}

	protected bool UpdateHairFactor(Hair hair, float deltaTime)
	{
		bool result = false;
		bool targetHasPopTransition = HairTypeManager.HairTypeHasPopTransition(hairTypeTarget);
		// A straight hair heading to a pop-transition type becomes wavy with a tiny positive
		// factor, because the branch below needs a factor above zero.
		if (hair.hairType == HairTypeEnum.Straight && targetHasPopTransition)
		{
			hair.hairType = HairTypeEnum.Wavy;
			hair.hairTypeFactor = 0.01f;
		}
		if (hair.hairType != hairTypeTarget && hair.hairTypeFactor > 0f)
		{
			hair.hairTypeFactor = Mathf.MoveTowards(hair.hairTypeFactor, hairFactorTarget, 0.8f * deltaTime * transitionSpeed);
			hair.targetHairType = hairTypeTarget;
			if (targetHasPopTransition)
			{
				// The pop fires only once MoveTowards lands exactly on hairFactorTarget. The
				// factor is then placed 1% above afroFactorToTransitionAt.
				if (Mathf.Abs(hair.hairTypeFactor - hairFactorTarget) <= 0f)
				{
					hair.hairTypeFactor = HairType.afroFactorToTransitionAt * 1.01f;
					hair.hairType = hairTypeTarget;
					hair.StartPopTransition(usePopInCurve: true);
					OnHairPop(hair);
				}
			}
			else if (HairTypeManager.HairTypeHasPopTransition(hair.hairType) && hair.hairTypeFactor < HairType.afroFactorToTransitionAt)
			{
				// Leaving a pop-transition type: once the factor falls below the threshold, the
				// type flips to the target and plays the non-pop-in curve.
				hair.hairType = hairTypeTarget;
				hair.StartPopTransition(usePopInCurve: false);
			}
		}
		else
		{
			// Reached when the hair already has the target type or its factor is zero.
			// Non-straight targets grow at 0.6 per second: from 0.4, about one second passes
			// before the factor exceeds 1 and the hair finishes. A straight target finishes at
			// once with factor 0.
			hair.hairType = hairTypeTarget;
			if (hairTypeTarget != HairTypeEnum.Straight)
			{
				hair.hairTypeFactor += 0.6f * deltaTime;
				if (hair.hairTypeFactor > 1f)
				{
					result = true;
					hair.hairTypeFactor = 1f;
				}
			}
			else
			{
				hair.hairTypeFactor = 0f;
				result = true;
			}
		}
		// Finished hairs pass false.
		hair.UpdateVisualsBasedOnHairTypeFactor(!result);
		if (result)
		{
			hair.BounceHair();
			_bouncedHair = true;
		}
		// Inverted so that Action counts only hairs still changing as affected.
		return !result;
	}

	protected virtual void OnHairPop(Hair hair)
	{
	}
}
