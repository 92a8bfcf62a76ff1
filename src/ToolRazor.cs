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
		bool extraCuttingDueToFoamParticle = RootBehaviour<Game>.Instance.hairAttachedParticlesManager.PositionWillRemoveParticle(touchWorldPos);
		for (int i = 0; i < character.characterHairs.hairCount; i++)
		{
			Hair hair = character.characterHairs.hairs[i];
			hair.RemoveAttachedParticleAt(touchWorldPos);
			bool flag = (hair.locationType & affectedHairLocationTypes) != HairLocationType.None;
			bool flag2 = false;
			if (flag && Razor(touchWorldPos, action.prevTouchWorldPos, hair, deltaTime, extraCuttingDueToFoamParticle))
			{
				flag2 = true;
			}
			if (flag2)
			{
				_didAffectHair = true;
			}
		}
		if (_didAffectHair)
		{
			_pendingToApplySmartHair = false;
		}
		if (!_triggerActionSound)
		{
			float num = Vector2.Distance(touchWorldPos, action.prevTouchWorldPos) / deltaTime;
			if (_didAffectHair && num > 0.1f)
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
		Vector2 vector = hair.trans.InverseTransformPoint(touchWorldPos);
		float num = (!extraCuttingDueToFoamParticle) ? 0.05f : 0.2f;
		int num2 = -1;
		for (int i = 0; i < hair.hairPointsCount; i++)
		{
			float num3 = Vector2.Distance(hair.p[i], vector);
			if (num3 < num)
			{
				num = num3;
				num2 = i;
				break;
			}
		}
		if (num2 < 0)
		{
			return false;
		}
		float num4 = 1f;
		if (hair.length >= 0.08f && !hair.isShaved && !extraCuttingDueToFoamParticle)
		{
			num4 = _perFrameRandom01;
			if (!hair.wasGrabbedLastFrame)
			{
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
				hair.wasGrabbedLastFrame = true;
				hair.CutOffHairFromIndex(Vector3.zero, hair.lengthOfLineRenderer - 6);
			}
			hair.UpdateHairTypeBasedOnCut();
			hair.LimitLength(1f);
			hair.UpdatePositions();
		}
		else if (!extraCuttingDueToFoamParticle || num2 < 2)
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
		if (num4 > 0.95f)
		{
			Vector3 position = new Vector3(vector.x + _perFrameRandom01 * 0.2f - 0.1f, vector.y + _perFrameRandom01 * 0.2f - 0.1f);
			hair.PlayParticleSystemAtPosition(hair.trans.TransformPoint(position));
		}
		return true;
	}

	public override void ActionMainThread(ToolAction action)
	{
		base.ActionMainThread(action);
		if (_foamRemoveSource == null)
		{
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
