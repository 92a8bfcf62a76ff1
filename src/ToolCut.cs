/*
 * Cuts hair along the path of a touch stroke. Each frame the stroke segment is tested against
 * every affected hair, and a hair that is crossed is shortened at its rendered vertex nearest the
 * touch. Accessories beyond that vertex are removed, and a cut-off piece is spawned while the
 * static per-frame cutoffs count stays below the game-state limit. Colour, shape and positions are
 * then refreshed. Action accumulates the pieces toward a randomized threshold that triggers a
 * character reaction. The first frame of a stroke cuts by proximity alone; later frames need a
 * real crossing.
 */
using System;
using UnityEngine;

public class ToolCut : Tool
{
	/// <summary>
	/// Static, zeroed by each Action and incremented by Cut, so it counts the cut-off pieces
	/// spawned this frame across all hairs.
	/// </summary>
	[NonSerialized]
	public static int cutoffs;

	/// <summary>
	/// Per-frame limit on spawned pieces, reread from SharedGameState on Select and on each Action.
	/// </summary>
	private static int _maxCutoffs;

	/// <summary>
	/// False only until the first Action of a stroke has run; while false, Cut gets
	/// ignoreIntersection true.
	/// </summary>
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
		// The integer Range excludes its max, so this yields 1 to 3; the reaction needs strictly
		// more cutoffs than this.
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
			bool isAffected = (hair.locationType & affectedHairLocationTypes) != 0;
			if (isAffected && Cut(touchWorldPos, prevTouchWorldPos, action.deltaTime, hair, !_didIgnoreIntersection))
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
				float reactionProbability = 1f;
				// Expression strength grows with the accumulated pieces, e.g. 4 cutoffs give 0.4.
				float expressionMeter = 0.1f * _cutoffCountTillReaction;
				TriggerCharacterReactionExpression(reactionProbability, expressionMeter);
				_cutoffCountTillReaction = 0;
			}
		}
		_didIgnoreIntersection = true;
	}

	public static bool Cut(Vector3 touchWorldPos, Vector3 prevTouchWorldPos, float deltaTime, Hair hair, bool ignoreIntersection)
	{
		// Beards and mustaches can be trimmed down to 0.03 and other hair to 0.1; hairs already at
		// or below that floor are skipped.
		float minLength = !hair.isBeard && !hair.isMustache ? 0.1f : 0.03f;
		if (hair.isShaved || hair.length <= minLength)
		{
			return false;
		}
		Vector3 localTouchPos = hair.trans.InverseTransformPoint(touchWorldPos);
		Vector3 localPrevTouchPos = hair.trans.InverseTransformPoint(prevTouchWorldPos);
		bool intersects = false;
		int i;
		for (i = 0; i < hair.hairPointsCount - 1; i++)
		{
			Vector2 p = hair.p[i];
			Vector2 p2 = hair.p[i + 1];
			if (SegmentsIntersect(p, p2, localPrevTouchPos, localTouchPos))
			{
				intersects = true;
				break;
			}
		}
		if (intersects || ignoreIntersection)
		{
			// With a crossing, any vertex within 5.1 qualifies, so the nearest one wins; in
			// proximity-only mode the touch must be within 0.1 of a vertex.
			float closestDist = 5.1f;
			if (ignoreIntersection)
			{
				closestDist = 0.1f;
			}
			float cutLength = 0f;
			// lengthAtPoint is increased before the distance test, so vertex j maps to (j+1)
			// steps. E.g. length 2 with lengthOfLineRenderer 10 gives a step of 0.2, and a nearest
			// vertex at j=4 yields cutLength 1.0.
			float lengthPerPoint = hair.length / hair.lengthOfLineRenderer;
			float lengthAtPoint = 0f;
			int cutIndex = -1;
			int pointIndex = 0;
			CustomLineVertex[] points = hair.customLineRenderer.points;
			int pointCount = hair.customLineRenderer.points.Length;
			for (int j = 0; j < pointCount; j++)
			{
				lengthAtPoint += lengthPerPoint;
				float dist = Vector2.Distance(points[j].position, localTouchPos);
				if (dist < closestDist)
				{
					closestDist = dist;
					cutLength = lengthAtPoint;
					cutIndex = pointIndex;
				}
				pointIndex++;
			}
			// Nothing is cut if no vertex was close enough or if the nearest vertex is the last
			// one.
			if (cutIndex < 0 || cutIndex >= pointCount - 1)
			{
				return false;
			}
			// The curly factor is capped at the new length.
			if (hair.hairType == HairTypeEnum.Curly && hair.hairTypeFactor >= cutLength)
			{
				hair.hairTypeFactor = cutLength;
			}
			hair.length = cutLength;
			// Clamped to the floor, in which case all accessories above the root are removed.
			if (hair.length < minLength)
			{
				hair.length = minLength;
				hair.TryRemoveAccessoriesAboveIndex(0);
			}
			else
			{
				hair.TryRemoveAccessoriesAboveIndex(cutIndex);
			}
			// Pieces are spawned only up to the per-frame limit; the hair is shortened either way.
			if (cutoffs < _maxCutoffs)
			{
				try
				{
					hair.CutOffHairFromIndex((touchWorldPos - prevTouchWorldPos) / deltaTime, cutIndex);
				}
				catch (Exception)
				{
				}
				// The counter increments even when spawning the piece throws.
				cutoffs++;
			}
			// The colour percentage uses at least index 2, e.g. a cut at index 0 on a 21-vertex
			// line reports 2/20 = 0.1.
			if (cutIndex < 2)
			{
				cutIndex = 2;
			}
			// Colour only shifts on dry hair.
			if (hair.wetFactor < 0.01f)
			{
				hair.UpdateColorDueToCutAtPercentage((float)cutIndex / (hair.customLineRenderer.points.Length - 1));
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

	/// <summary>
	/// Computes the 2D cross product of (pk - pi) and (pj - pi). Its sign tells which side of the
	/// line through pi and pj the point pk lies on, and it is zero when the points are collinear.
	/// </summary>
	private static float Direction(Vector2 pi, Vector2 pj, Vector2 pk)
	{
		Vector2 toK = pk - pi;
		Vector2 toJ = pj - pi;
		return toK.x * toJ.y - toJ.x * toK.y;
	}

	/// <summary>
	/// Tests for a proper crossing: each segment's endpoints must lie strictly on opposite sides of
	/// the other segment's line, so touching or collinear segments return false. E.g. (0,0)-(2,2)
	/// against (0,2)-(2,0) gives d1=4, d2=-4, with d3 and d4 also of opposite sign, so the result
	/// is true.
	/// </summary>
	public static bool SegmentsIntersect(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
	{
		float d1 = Direction(p3, p4, p1);
		float d2 = Direction(p3, p4, p2);
		float d3 = Direction(p1, p2, p3);
		float d4 = Direction(p1, p2, p4);
		return ((d1 > 0f && d2 < 0f) || (d1 < 0f && d2 > 0f)) && ((d3 > 0f && d4 < 0f) || (d3 < 0f && d4 > 0f));
	}
}
