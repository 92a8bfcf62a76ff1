/*
 * Holds the inspector-assigned animation curves used across the game, grouped by feature, and
 * exposes them through a static accessor. The accessor does not keep an instance of its own; it
 * reads the curve manager field from whichever root object currently exists. The comb curves are
 * kept as a named array, and a runtime index selects the active one.
 */
using UnityEngine;
using System;

public class AnimationCurveManager: MasterBehaviour {

	/// <summary>
	/// Game is checked before MainMenuManager, so if both exist the game's curve manager is
	/// returned; if neither exists the result is null and callers must handle that.
	/// </summary>
	public static AnimationCurveManager Instance {
		get {
			if(Game.Instance != null) {
				return Game.Instance.curveManager;
			} else if(MainMenuManager.Instance != null) {
				return MainMenuManager.Instance.curveManager;
			} else
				return null;
		}
	}

	[Header("Bands")]
	public AnimationCurve bandSnapStartCurve;
	public AnimationCurve bandSnapEndCurve;

	[Header("Braids")]
	public AnimationCurve braidSnapStartCurve;
	public AnimationCurve braidDistanceMoveCurve;
	public AnimationCurve braidUVRemap;


	[Header("Hair cut off")]
	public AnimationCurve hairCutOffFallCurve;

	[Header("Grow animation")]
	public AnimationCurve growAnimateWidthCurve;
	public AnimationCurve growAnimateComplexWidthCurve;
	public AnimationCurve growAnimateLengthCurve;

	[Header("Spray coloring")]
	public AnimationCurve sprayColorAffectanceCurve;
	public AnimationCurve colorInCansTransferenceCurve;
	public AnimationCurve colorInCanFadeInAfterTouchMoveCurve;
	public AnimationCurve colorIndicatorOnTouchStartCurve;
	public AnimationCurve colorIndicatorOnTouchMoveCurve;
	public AnimationCurve colorIndicatorOnTouchEndCurve;
	public AnimationCurve colorIndicatorMoveAcceleration;

	[Header("Hair transitions")]
	public AnimationCurve hairWidthChangeCurve;

	[Header("Accessories")]
	public AnimationCurve accessoryAppearCurve;
	public AnimationCurve accessoryGrabCurve;
	public AnimationCurve accessoryPlaceCurve;
	public AnimationCurve accessoryPlaceScaleCurve;
	public AnimationCurve accessoryFallOffCurve;

	[Header("Cloth")]
	public AnimationCurve clothPlaceRotationCurve;
	public AnimationCurve clothOnCharacterScaleCurve;
	public AnimationCurve clothPlacedAnimationCurve;

	[Header("Chair")]
	public AnimationCurve raiseChair;
	public AnimationCurve lowerChair;
	public AnimationCurve moveChair;

	[Header("Lights")]
	public AnimationCurve lightOffset;
	public AnimationCurve hairHighlightOffset;

	[Header("Dots")]
	public AnimationCurve dotStartDrag;
	public AnimationCurve dotEndDrag;
	public AnimationCurve dotsAppear;
	public AnimationCurve dotsGroupAppear;
	public AnimationCurve movingDotAppear;

	[Header("Enter salon")]
	public AnimationCurve enterSalonCameraPan;

	[Header("Particles touch lerp")]
	public AnimationCurve touchLerpCurve;
	
	public CombHairCurve[] combHairCurves;
	/// <summary>
	/// NonSerialized, so the index starts at 0 on every load no matter what the inspector held; it
	/// is not range-checked when set.
	/// </summary>
	[NonSerialized] public int currentCombHairCurveIndex = 0;

	/// <summary>
	/// Indexes the array directly, so an empty array or an index outside 0..Length-1 throws
	/// IndexOutOfRangeException.
	/// </summary>
	public CombHairCurve currentCombHairCurve {
		get {
			return combHairCurves[currentCombHairCurveIndex];
		}
	}

	[Serializable]
	public class CombHairCurve {
		public string name;
		public AnimationCurve curve;
		/// <summary>
		/// Defaults to 1 for entries created without an inspector value.
		/// </summary>
		public float length = 1;
	}
}
