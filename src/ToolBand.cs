/*
 * Band tool that hooks each hair near the touch, drags its tip-side points along, then lets the
 * hair snap back. hair.distances[0] serves as the hook flag: -1 means hooked.
 */
using UnityEngine;
using System;

public class ToolBand : Tool
{
	public override void Action (Tool.ToolAction action)
    {
		Vector3 pos = action.touchWorldPos;
		float deltaTime = action.deltaTime;
		float time = action.time;

		for (int i = 0; i < character.characterHairs.hairCount; i++) 
		{
			Band(pos, character.characterHairs.hairs[i], deltaTime, time);
		}
    }
	private void Band (Vector3 touchWorldPos, Hair hair, float deltaTime, float time) {
		Vector2 localTouchPoint = (Vector2) hair.trans.InverseTransformPoint(touchWorldPos);
		// When not hooked, a segment within 0.1 local units of the touch hooks the hair and stores
		// its current points as the rest shape.
		bool pushBack = hair.distances[0] == -1f;
		int closestIndex = -1;
		float closestDist = pushBack ? Mathf.Infinity : .1f;
		if (!pushBack)
		{
			for (int i = 0; i < hair.hairPointsCount - 1; i++)
			{
				float dist = Utils.SegmentToPointDistance(hair.p[i], hair.p[i + 1], localTouchPoint);
				if (dist < closestDist)
				{
					closestIndex = i + 1;
					closestDist = dist;
				}
			}

			// if dist touched the line, stop updating it
			if (closestIndex > 0)
			{
				hair.hairBandStartAnimationTime = time;  // Set start time
				hair.distances[0] = -1f;
				hair.hairBandClosestIndex = -1;
				Array.Copy(hair.p, hair.hairBandOriginalLocalPos, hair.hairPointsCount);
			}
			else
			{
				// Lerp to original position
				float lerpT = time - hair.hairBandStartAnimationTime;
				if (lerpT < 1)
				{
					for (int i = 1; i < hair.hairPointsCount; i++)
					{
						float t = Game.Instance.curveManager.bandSnapEndCurve.Evaluate(lerpT); 
						hair.p[i] = Vector3.SlerpUnclamped(hair.hairBandModifiedLocalPos[i], hair.hairBandOriginalLocalPos[i], t);
					}
					hair.UpdatePositions();
				}
			}
		}
		else
		{
			closestIndex = 1;
			float touchDist = Vector2.Distance(hair.p[0], localTouchPoint);
			// The hooked index follows the touch's distance from the root over the hair length,
			// e.g. 10 points, length 2, distance 1 gives Lerp(1, 9, 0.5) = 5; a change of index
			// restarts the pull animation.
			closestIndex = (int) Mathf.Lerp(1f, hair.hairPointsCount - 1, touchDist / hair.length);
			if (hair.hairBandClosestIndex != -1 && closestIndex != hair.hairBandClosestIndex)
			{
				hair.hairBandStartAnimationTime = time;  // Set start time
			}
			hair.hairBandClosestIndex = closestIndex;

			float animationT = time - hair.hairBandStartAnimationTime;
			float speedMultiplier = Mathf.LerpUnclamped(0f, 40f, Game.Instance.curveManager.bandSnapStartCurve.Evaluate(animationT));

			Vector2 diff = (localTouchPoint - hair.p[closestIndex]) * deltaTime * speedMultiplier;
			// Points from the hooked index onward move toward the touch, weighted by 1/i, at a
			// speed of up to 40 taken from bandSnapStartCurve.
			for (int i = closestIndex; i < hair.hairPointsCount; i++)
			{
				hair.p[i] += diff * (1f/i);
			}

			// The hair is released once the last point is hooked and the touch lies beyond 90% of
			// the length; the released shape is stored for the snap-back.
			if (closestIndex == hair.hairPointsCount - 1 && touchDist > hair.length * .9f)
			{
				hair.distances[0] = 0f;
				hair.hairBandStartAnimationTime = time;  // Set start time
				Array.Copy(hair.p, hair.hairBandModifiedLocalPos, hair.hairPointsCount);
			}
			hair.LimitLength(1f);
			hair.UpdatePositions();
		}
	}

	/// <summary>
	/// Unhooks every hair when the touch ends.
	/// </summary>
	public override void ActionEnd (STTouch touch, float deltaTime)
    {
	    for (int i = 0; i < character.characterHairs.hairCount; i++) 
	    {
		    Hair h = character.characterHairs.hairs[i];
		    h.distances[0] = 0f;
		    h.hairBandStartAnimationTime = float.NegativeInfinity;
	    }
    }
}
