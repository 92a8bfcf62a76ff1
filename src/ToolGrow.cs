/*
 * Grows hair under the touch. Each Action call checks every hair whose location matches the tool's
 * affected types, and Grow either lengthens it along an easing curve, regrows shaved hair, or
 * bounces it once it reaches its maximum length. Action records whether anything grew or bounced;
 * ActionMainThread then picks the character's reaction loop from that, and ActionEnd restores the
 * idle or beard animation. Init must run before Action, since it caches the curves and their
 * durations. The time of the last ActionEnd decides when a hair's growth curve restarts.
 */
using UnityEngine;

public class ToolGrow : Tool
{
	private AnimationCurve _growAnimateWidthCurve;

	private AnimationCurve _growAnimateLengthCurve;

	private AnimationCurve _growAnimateComplexWidthCurve;

	private float _growAnimateWidthDuration;

	private float _growAnimateLengthDuration;

	private float _growAnimateComplexWidthDuration;

	private bool _didGrow;

	private int _soundFramesLeft;

	private float _time;

	private float _actionStartTime;

	private float _lastActionEndTime;

	public override void Init()
	{
		_growAnimateWidthCurve = Game.Instance.curveManager.growAnimateWidthCurve;
		_growAnimateLengthCurve = Game.Instance.curveManager.growAnimateLengthCurve;
		_growAnimateComplexWidthCurve = Game.Instance.curveManager.growAnimateComplexWidthCurve;
		// Each curve's duration is the time of its last key, so every curve needs at least one
		// key.
		_growAnimateWidthDuration = _growAnimateWidthCurve.keys[_growAnimateWidthCurve.length - 1].time;
		_growAnimateLengthDuration = _growAnimateLengthCurve.keys[_growAnimateLengthCurve.length - 1].time;
		_growAnimateComplexWidthDuration = _growAnimateComplexWidthCurve.keys[_growAnimateComplexWidthCurve.length - 1].time;
	}

	public override void Deselect()
	{
		base.Deselect();
		_soundFramesLeft = 0;
	}

	public override void ActionStart(STTouch touch, float deltaTime)
	{
		_actionStartTime = Time.time;
	}

	public override void Action(ToolAction action)
	{
		Vector3 touchWorldPos = action.touchWorldPos;
		float deltaTime = action.deltaTime;
		_time = action.time;
		bool didGrowHair = false;
		bool didBounceHair = false;
		for (int i = 0; i < character.characterHairs.hairCount; i++)
		{
			Hair hair = character.characterHairs.hairs[i];
			bool isAffected = (hair.locationType & affectedHairLocationTypes) != HairLocationType.None;
			if (isAffected)
			{
				int growResult = Grow(touchWorldPos, hair, deltaTime);
				// Grow returns 1 when the hair grew, 2 when it bounced, and 0 when it was not
				// touched.
				if (growResult == 1)
				{
					didGrowHair = true;
				}
				else if (growResult == 2)
				{
					didBounceHair = true;
				}
			}
		}
		if (didGrowHair)
		{
			// The sound keeps playing for 20 Action calls after the last growth, counting the call
			// that grew.
			_soundFramesLeft = 20;
		}
		if (_soundFramesLeft > 0)
		{
			_triggerActionSound = true;
		}
		else if (_soundFramesLeft <= 0)
		{
			_triggerActionSound = false;
		}
		_didGrow = didGrowHair || didBounceHair;
		if (_soundFramesLeft > 0)
		{
			_soundFramesLeft--;
		}
		// Setting this 1000 s ahead keeps _time > _lastActionEndTime false during a stroke. Only
		// the first Action after ActionEnd sees the real end time and restarts each touched hair's
		// growth curve.
		_lastActionEndTime = _time + 1000f;
		character.characterHairs.hairUpdates = 10;
	}

	public override void ActionMainThread(ToolAction action)
	{
		base.ActionMainThread(action);
		if (_didGrow)
		{
			character.characterAnimation.ToolReactionLoop(type);
		}
		else if (type != ToolType.BeardGrowingLotion)
		{
			character.characterAnimation.ToolReactionLoop(ToolType.None);
		}
		else
		{
			character.characterAnimation.BeardLoop();
		}
	}

	public override void ActionEnd(STTouch touch, float deltaTime)
	{
		_triggerActionSound = false;
		_lastActionEndTime = Time.time;
		if (type == ToolType.BeardGrowingLotion)
		{
			character.characterAnimation.BeardLoop();
		}
		else
		{
			character.characterAnimation.ToolReactionLoop(ToolType.None);
		}
		_didGrow = false;
		// The reaction expression fires only after a hold longer than 0.2 s, and never for beard
		// lotion.
		if (type != ToolType.BeardGrowingLotion && Time.time > _actionStartTime + 0.2f)
		{
			TriggerCharacterReactionExpression(0.2f);
		}
	}

	private void CanNotGrow(Vector3 touchWorldPos, Hair hair, float deltaTime)
	{
		hair.BounceHair();
	}

	private int Grow(Vector3 touchWorldPos, Hair hair, float deltaTime)
	{
		Vector2 localTouchPos = hair.trans.InverseTransformPoint(touchWorldPos);
		// Touch radius in hair-local units is 0.12, or 0.03 for mustache hair. It is multiplied by
		// 4 (to 0.48 or 0.12) when the hair was grabbed last frame.
		float closestDist = 0.12f;
		if (hair.isMustache)
		{
			closestDist = 0.03f;
		}
		if (hair.wasGrabbedLastFrame)
		{
			closestDist *= 4f;
		}
		int closestPointIndex = -1;
		for (int i = 0; i < hair.hairPointsCount; i++)
		{
			float dist = Vector2.Distance(hair.p[i], localTouchPos);
			// Subtracting 0.02 per index favours points farther along the hair: point 5 at 0.10
			// scores 0.00 and beats point 0 at 0.05.
			dist -= 0.02f * i;
			if (dist < closestDist)
			{
				closestDist = dist;
				closestPointIndex = i;
			}
		}
		if (closestPointIndex >= 0)
		{
			hair.wasGrabbedLastFrame = true;
		}
		bool isAffected = (hair.locationType & affectedHairLocationTypes) != HairLocationType.None;
		if (!isAffected)
		{
			if (closestPointIndex > -1 && !hair.isShaved)
			{
				hair.BounceHair();
				return 2;
			}
		}
		else
		{
			if (closestPointIndex > -1)
			{
				if (hair.customLineRenderer.isInvisible)
				{
					hair.SetNaturalHair();
				}
				hair.customLineRenderer.isInvisible = false;
				if (hair.isShaved)
				{
					// Shaved hair regrows in steps. shaveFactor rises 0.08 per call, so from 0 it
					// takes 13 calls to reach 1; then the hair is unshaved and 0.03 is taken back
					// off its length.
					hair.shaveFactor += 0.08f;
					hair.length += 0.007f;
					if (hair.shaveFactor >= 1f)
					{
						hair.isShaved = false;
						hair.length -= 0.03f;
					}
					hair.growFrame = 10;
					hair.UpdateColors();
					hair.EnsureMinimumLength();
					hair.UpdateShadowDueToLengthChange();
					hair.UpdateVisualsBasedOnHairTypeFactor();
					hair.UpdatePositions();
					hair.UpdateHair();
					return 1;
				}
				if (hair.length < hair.maxLength)
				{
					if (hair.hairGrowStartAnimationTime < 0f || _time > _lastActionEndTime)
					{
						hair.hairGrowStartAnimationTime = _time;
					}
					float animationTime = _time - hair.hairGrowStartAnimationTime;
					// Once the curve's duration has passed, growth speed stays at 1.
					float growSpeed = animationTime <= _growAnimateLengthDuration ? _growAnimateLengthCurve.Evaluate(animationTime) : 1f;
					// For example, growSpeed 1, uniqueRandom01 0.5 and deltaTime 0.02 add 1.5 *
					// 0.85 * 0.02 = 0.0255 to the length.
					hair.length += (growSpeed + hair.uniqueRandom01) * 0.85f * deltaTime;
					hair.UpdateColorDuetoGrow();
					hair.UpdateHairWidthBasedOnLength();
					hair.UpdateShadowDueToLengthChange();
					hair.EnsureMinimumLength();
					hair.UpdatePositions();
					hair.growFrame = 0;
					return 1;
				}
				// At maximum length, the growth curve is reset and the hair bounces instead of
				// growing.
				hair.hairGrowStartAnimationTime = -1f;
				hair.EnsureMinimumLength();
				hair.BounceHair();
				return 2;
			}
			// An untouched hair also resets its curve, so the next touch starts growth from the
			// beginning of the curve.
			hair.hairGrowStartAnimationTime = -1f;
			return 0;
		}
		return 0;
	}
}
