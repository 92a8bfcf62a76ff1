/*
 * Blends between two transforms' positions or up vectors, using an AnimationCurve to map the time
 * argument to the blend weight.
 */
using System;
using UnityEngine;
[Serializable]
public class FromToPosition
{
	//--------------------------------------------------------------------------
	//------------------------------------------------------------- Public Vars
	//--------------------------------------------------------------------------
	public Transform from;
	public Transform to;
	/// <summary>
	/// The default curve is flat at 1, so both getters return the to transform's values for any
	/// time until the curve is edited.
	/// </summary>
	public AnimationCurve timeCurve = new AnimationCurve(
		new Keyframe(0,1),
		new Keyframe(1,1));

	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------- Get Set
	//--------------------------------------------------------------------------
	public Vector3 GetPosition( float time )
	{
		return Vector3.Lerp(from.position, to.position, timeCurve.Evaluate(time));
	}

	public Vector3 GetUpwards( float time )
	{
		return Vector3.Lerp(from.up, to.up, timeCurve.Evaluate(time));
	}
}
