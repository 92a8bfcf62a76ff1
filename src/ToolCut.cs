using System;
using UnityEngine;

public class ToolCut : Tool
{
	[NonSerialized]
	public static int cutoffs;

	private static int _maxCutoffs;

	private bool _didIgnoreIntersection;

	private int _cutoffCountTillReaction;

	private int _cutoffsNeededForReaction;

	public override void Select()
	{
		base.Select();
		if (_actionParticleSystem != null)
		{
			_actionParticleSystem.maxEmitCountPerInterval = 1;
		}
		_animationReactionProbability = 0.2f;
		_maxCutoffs = SharedGameState.Instance.numberOfCutoffs;
		_oneShotSoundPenaltyTime = 0.15f;
	}

	public override void Deselect()
	{
		base.Deselect();
		_didIgnoreIntersection = false;
	}

	public override void ActionStart(STTouch touch, float deltaTime)
	{
		_cutoffCountTillReaction = 0;
		_cutoffsNeededForReaction = UnityEngine.Random.Range(1, 4);
		_didIgnoreIntersection = false;
	}

	public override void ActionEnd(STTouch touch, float deltaTime)
	{
		base.ActionEnd(touch, deltaTime);
	}

	public override void Action(Tool.ToolAction action)
	{
		STTouch touch = action.touch;
		bool didAffectHair = false;
		cutoffs = 0;
		Vector3 touchWorldPos = action.touchWorldPos;
		Vector3 prevTouchWorldPos = action.prevTouchWorldPos;
		_maxCutoffs = SharedGameState.Instance.numberOfCutoffs;
		for (int i = 0; i < character.characterHairs.hairCount; i++)
		{
			Hair hair = character.characterHairs.hairs[i];
			bool flag = (hair.locationType & affectedHairLocationTypes) != 0;
			if (flag && Cut(touchWorldPos, prevTouchWorldPos, action.deltaTime, hair, !_didIgnoreIntersection))
			{
				didAffectHair = true;
			}
		}
		if (didAffectHair)
		{
			_pendingToApplySmartHair = false;
			_triggerActionSound = true;
			_didAffectHair = true;
			_cutoffCountTillReaction += cutoffs;
			if (character.characterAnimation.CanPlayExpression(action.time) && _cutoffCountTillReaction > _cutoffsNeededForReaction)
			{
				float expressionInDuration = 1f;
				float expressionOutDuration = 0.1f * (float)_cutoffCountTillReaction;
				TriggerCharacterReactionExpression(expressionInDuration, expressionOutDuration);
				_cutoffCountTillReaction = 0;
			}
		}
		_didIgnoreIntersection = true;
	}

	public static bool Cut(Vector3 touchWorldPos, Vector3 prevTouchWorldPos, float deltaTime, Hair hair, bool ignoreIntersection)
	{
		float num = ((!hair.isBeard && !hair.isMustache) ? 0.1f : 0.03f);
		if (hair.isShaved || hair.length <= num)
		{
			return false;
		}
		Vector3 vector = hair.trans.InverseTransformPoint(touchWorldPos);
		Vector3 vector2 = hair.trans.InverseTransformPoint(prevTouchWorldPos);
		bool flag = false;
		int i;
		for (i = 0; i < hair.hairPointsCount - 1; i++)
		{
			Vector2 p = hair.p[i];
			Vector2 p2 = hair.p[i + 1];
			if (SegmentsIntersect(p, p2, vector2, vector))
			{
				flag = true;
				break;
			}
		}
		if (flag || ignoreIntersection)
		{
			float num2 = 5.1f;
			if (ignoreIntersection)
			{
				num2 = 0.1f;
			}
			float num3 = 0f;
			float num4 = hair.length / hair.lengthOfLineRenderer;
			float num5 = 0f;
			int num6 = -1;
			int num7 = 0;
			CustomLineVertex[] points = hair.customLineRenderer.points;
			int num8 = hair.customLineRenderer.points.Length;
			for (int j = 0; j < num8; j++)
			{
				num5 += num4;
				float num9 = Vector2.Distance(points[j].position, vector);
				if (num9 < num2)
				{
					num2 = num9;
					num3 = num5;
					num6 = num7;
				}
				num7++;
			}
			if (num6 < 0 || num6 >= num8 - 1)
			{
				return false;
			}
			if (hair.hairType == HairTypeEnum.Curly && hair.hairTypeFactor >= num3)
			{
				hair.hairTypeFactor = num3;
			}
			hair.length = num3;
			if (hair.length < num)
			{
				hair.length = num;
				hair.TryRemoveAccessoriesAboveIndex(0);
			}
			else
			{
				hair.TryRemoveAccessoriesAboveIndex(num6);
			}
			if (cutoffs < _maxCutoffs)
			{
				try
				{
					hair.CutOffHairFromIndex((touchWorldPos - prevTouchWorldPos) / deltaTime, num6);
				}
				catch (Exception)
				{
				}
				cutoffs++;
			}
			if (num6 < 2)
			{
				num6 = 2;
			}
			if (hair.wetFactor < 0.01f)
			{
				hair.UpdateColorDueToCutAtPercentage((float)num6 / (float)(hair.customLineRenderer.points.Length - 1));
			}
			hair.UpdateHairTypeBasedOnCut();
			hair.UpdateColors();
			hair.LimitLength(1f);
			hair.UpdateShadowDueToLengthChange();
			hair.UpdateVisualsBasedOnHairTypeFactor(false);
			hair.UpdatePositions();
			hair.wasGrabbedLastFrame = true;
			return true;
		}
		return false;
	}

	private static float Direction(Vector2 pi, Vector2 pj, Vector2 pk)
	{
		Vector2 vector = pk - pi;
		Vector2 vector2 = pj - pi;
		return vector.x * vector2.y - vector2.x * vector.y;
	}

	public static bool SegmentsIntersect(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
	{
		float num = Direction(p3, p4, p1);
		float num2 = Direction(p3, p4, p2);
		float num3 = Direction(p1, p2, p3);
		float num4 = Direction(p1, p2, p4);
		return ((num > 0f && num2 < 0f) || (num < 0f && num2 > 0f)) && ((num3 > 0f && num4 < 0f) || (num3 < 0f && num4 > 0f));
	}
}
