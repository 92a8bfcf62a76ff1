/************************************
 * Desc:	A hair type contains all settings for a hair type.
 ***********************************/
using UnityEngine;

/// <summary>
/// Per-type hair settings: Init caches the pop curve durations, and GetHairWidthModifier turns a
/// hair's length into width values.
/// </summary>
public class HairType : MonoBehaviour
{
	public HairTypeEnum 			hairType;
	public EffectType 				hairCutEffectType;
	public AnimationCurve			hairFallOffCurve;

	[Header ("==== TRANSITION MODIFIERS ====")]
	[Header ("if popTransition we'll use the curves for the transition")]
	public bool 					popTransition = false;
	public AnimationCurve 			popInCurve;
	public AnimationCurve 			popOutCurve;
	/// <summary>
	/// popInDuration and popOutDuration are only set by Init and stay 0 when popTransition is
	/// false.
	/// </summary>
	[System.NonSerialized]
	public float					popInDuration;
	[System.NonSerialized]
	public float					popOutDuration;

	[Header ("Head hair width modifier")]
	[Header ("==== WIDTH MODIFIERS ====")]
	[Header ("X representing short hair and Y long hairs")]
	public Vector2					headHairWidthMultiplier = Vector2.one;
	public Vector2					headHairWidthMin = Vector2.one;
	public Vector2					headHairWidthMax = Vector2.one;

	[Header ("Beard Moustache width modifier")]
	public Vector2					beardMoustacheWidthMultiplier = Vector2.one;
	public Vector2					beardMoustacheWidthMin = Vector2.one;
	public Vector2					beardMoustacheWidthMax = Vector2.one;

	public static float afroFactorToTransitionAt = 0.3f;

	// ============================================

	public void Init()
	{
		if (popTransition)
		{
			// The duration is the time of the curve's last key, so a curve whose last key sits at
			// 1.5 gives 1.5.
			popInDuration = popInCurve.keys[popInCurve.length - 1].time;
			popOutDuration = popOutCurve.keys[popOutCurve.length - 1].time;
		}
	}

	// ============================================

	public HairTypeWidthModifier GetHairWidthModifier (Hair hair)
	{
		// The transition spans the first 30% of maxLength. With maxLength 10 and length 1.5,
		// factor is 1.5 / 3 = 0.5, halfway between the x (short) and y (long) values. Mathf.Lerp
		// clamps factor, so lengths of 3 or more take the y values.
		float transitionLength = 0.3f * hair.maxLength;
		float factor = hair.length / transitionLength;

		// Every field is assigned in both branches, so the struct can be returned without prior
		// initialization.
		HairTypeWidthModifier ret;

		// Beards and moustaches use their own ranges; all other hair uses the head ranges.
		if (hair.isBeard || hair.isMustache)
		{
			ret.widthMultiplier = Mathf.Lerp(beardMoustacheWidthMultiplier.x, beardMoustacheWidthMultiplier.y, factor);
			ret.widthMin = Mathf.Lerp(beardMoustacheWidthMin.x, beardMoustacheWidthMin.y, factor);
			ret.widthMax = Mathf.Lerp(beardMoustacheWidthMax.x, beardMoustacheWidthMax.y, factor);
		}
		else
		{
			ret.widthMultiplier = Mathf.Lerp(headHairWidthMultiplier.x, headHairWidthMultiplier.y, factor);
			ret.widthMin = Mathf.Lerp(headHairWidthMin.x, headHairWidthMin.y, factor);
			ret.widthMax = Mathf.Lerp(headHairWidthMax.x, headHairWidthMax.y, factor);
		}

		return ret;
	}

	// ============================================

	public struct HairTypeWidthModifier
	{
		public float							widthMin;
		public float							widthMax;
		public float 							widthMultiplier;
	}
}
