/*
 * Builds and lays out a row of hair-root objects along a spline, in edit mode as well as in play.
 * GenerateHairRoots replaces the child roots with rootAmount prefab copies, then UpdateHairRoots
 * places each one at a spline time derived from its index, orients it, offsets it by scatter, sets
 * its width and copies the shared hair settings onto it. Every update rebuilds a System.Random
 * from randomSeed and hands it to RootModifier, so the random widths and scatter repeat for the
 * same seed and settings. RootModifier holds the tuning curves and ranges.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class HairRoots : MasterBehaviour {

	public PlaygroundSplines.PlaygroundSpline spline;
	public HairInfo hairBasePrefab;
	public RootModifier rootModifier;
	public HairLocationEnum hairLocation;
	public Gradient rootToTipGradient;
	public Color32 rootColor;
	public bool isBackHair, isInnerHair;
	public int randomSeed;
	public HairInfo[] hairRoots;
	private System.Random _random;

	[Range(1, 100)]
	public int rootAmount = 10;
	public float maxLength = 1f;
	public int hairColorVariance = 40;

	public void GenerateHairRoots() {
		rootAmount = Mathf.Clamp(rootAmount, 1, 100);

		// Old roots are destroyed before the array is replaced; otherwise they would remain as
		// children that nothing references.
		if (hairRoots != null && hairRoots.Length > 0)
			DestroyHairRoots();
		hairRoots = new HairInfo[rootAmount];

		// Create the hairRoots.
		for (int i = 0; i < hairRoots.Length; i++) {
			// Instantiate root GameObject.
			GameObject go = Instantiate(hairBasePrefab.gameObject);
			hairRoots[i] = go.GetComponent<HairInfo>();
			go.transform.parent = transform;
			go.name = "HairRootPlacer_" + i;
		}

		// The new array length now equals rootAmount, so UpdateHairRoots lays the roots out
		// instead of calling back into generation.
		UpdateHairRoots();
	}

	public void UpdateHairRoots() {
		bool splineExists = spline != null;

		// Re-seeding on every call restarts the random sequence. Widths and random scatter then
		// draw the same values in root order each time.
		randomSeed = Mathf.Clamp(randomSeed, 0, 100);
		_random = new System.Random(randomSeed);
		rootModifier.SetRandom(ref _random);

		// An empty array or a changed rootAmount triggers a full regeneration, which lays the
		// roots out itself.
		if (!CanUpdateHairRoots() || rootAmount != hairRoots.Length) {
			GenerateHairRoots();
			return;
		}

		if (splineExists)
			spline.UpdateSpline(false);

		// Scatter applies only when it is enabled, its range is nonzero and a spline exists.
		bool scatterExists = rootModifier.applyScatter &&
		                     rootModifier.scatterAmount != Vector2.zero && splineExists;

		for (int i = 0; i < hairRoots.Length; i++) {
			HairInfo hairController = hairRoots[i];
			// Without a spline, every root sits at this object's own position and rotation.
			Vector3 pos = splineExists ? RootPositionOnSpline(i) : transform.position;
			Quaternion rot = splineExists ? RootRotationOnSpline(i) : transform.rotation;

			//Scatter depends on the root's rotation.
			if (scatterExists) {
				// The offset runs along the root's local up. For example, a scatter of 0.01 moves
				// the root 0.01 units along rot * up.
				Vector3 scatter = (rot * Vector3.up) * RootScatterOnSpline(i);
				pos += scatter;
			}

			Transform hairTransform = hairController.transform;
			hairTransform.position = pos;
			hairTransform.rotation = rot;

			// Only the x scale is driven by width, and each call draws one random number per root.
			hairTransform.localScale = new Vector3(rootModifier.EvaluateWidth(IndexToTime(i)),
			                                       hairTransform.localScale.y, hairTransform.localScale.z);

			hairController.hairLocation = hairLocation;
			hairController.hairVariance = hairColorVariance;
			hairController.rootToTipGradient = rootToTipGradient;
			hairController.rootColor = rootColor;
			hairController.isBackHair = isBackHair;
			hairController.isInnerHair = isInnerHair;

			hairController.thisGameObject = hairController.gameObject;
			hairController.thisRenderer = hairController.GetComponent<Renderer>();
		}
	}

	public void DestroyHairRoots() {
		if (hairRoots == null || hairRoots.Length == 0)
			return;
		// Unity does not allow Destroy outside play mode, so in the editor the roots are removed
		// with DestroyImmediate.
		if (Application.isPlaying)
			foreach (HairInfo hr in hairRoots)
				Destroy(hr.gameObject);
		else
			foreach (HairInfo hr in hairRoots)
				DestroyImmediate(hr.gameObject);
	}

	public bool CanUpdateHairRoots() {
		return hairRoots != null && hairRoots.Length > 0;
	}

	#region Logical Encapsulation

	// The position of the root at the given index.
	Vector3 RootPositionOnSpline(int index) {
		return spline.GetPoint(IndexToTime(index));
	}

	// Gets the rotation offset * the rotation on the spline, depending on the modifier type. 
	Quaternion RootRotationOnSpline(int index) {
		//Root should default to a rotation which makes it look correct on the spline,
		//Offset is in euler to make sure that rotation.forward = rotation * Vector3.forward,
		//We need this because Quaternion.Euler(..) * Vector3.foward may not be equal to Vector3.forward.
		Quaternion offset = Quaternion.Euler(rootModifier.eulerRotationOffset);

		// In forward mode the root looks along the spline tangent, uses rootUp as up, and then
		// applies the offset. Any other mode returns the offset alone and ignores the spline
		// direction.
		if (rootModifier.rotationModifierType == RootModifierType.kSpineDirectionForward)
			return Quaternion.LookRotation(spline.GetVelocity(IndexToTime(index)), rootModifier.rootUp) * offset;

		return offset;
	}

	// Gets the correct scatter for the root at the given index.
	float RootScatterOnSpline(int index) {
		// Random mode picks a value uniformly between x and y. The other mode alternates: even
		// indices use y and odd indices use x. With (-0.01, 0.01), root 0 gets +0.01 and root 1
		// gets -0.01, each scaled by the curve.
		if (rootModifier.scatterModifierType == RootScatterType.kRandom)
			return rootModifier.Random(rootModifier.scatterAmount.x, rootModifier.scatterAmount.y) *
			       rootModifier.splineScatterMultiplier.Evaluate(IndexToTime(index));

		return (index % 2 == 0 ? rootModifier.scatterAmount.y : rootModifier.scatterAmount.x) *
		       rootModifier.splineScatterMultiplier.Evaluate(IndexToTime(index));
	}

	// Converts root index to a time (0-1) along the spline.
	float IndexToTime(int index) {
		// With rootAmount 5, index 2 gives 0.5, and index 4 gives 1, which is capped to 0.999.
		return Mathf.Min(index * 1f / (rootAmount - 1), 0.999f);
	}

	#endregion
}

[Serializable]
public class RootModifier {

	public RootModifierType rotationModifierType;
	public bool applyScatter;
	public RootScatterType scatterModifierType;
	/// <summary>
	/// Because it is not serialized, rootUp is never saved and starts as Vector3.up.
	/// </summary>
	[NonSerialized]
	public Vector3 rootUp = Vector3.up;

	public Vector3 eulerRotationOffset = new Vector3(0, -90);

	public float baseWidth = .04f;
	public AnimationCurve splineWidthMultiplier = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
	[MinMaxRange(.1f, 2)]
	public Vector2 randomWidthMultiplierRange = new Vector2(1, 1);

	[MinMaxRange(-.02f, .02f)]
	public Vector2 scatterAmount = Vector2.zero;

	public AnimationCurve splineScatterMultiplier = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));

	private System.Random _random;

	public void SetRandom(ref System.Random randomRef) {
		// This is the same object HairRoots holds, so every draw here advances the sequence shared
		// by all roots.
		_random = randomRef; // shared reference
	}

	public float EvaluateWidth(float t) {
		float width, splineWidthMultiplier, randomWidthMultiplier;

		splineWidthMultiplier = this.splineWidthMultiplier.Evaluate(t);
		randomWidthMultiplier = Random(randomWidthMultiplierRange.x, randomWidthMultiplierRange.y);

		// Example: baseWidth 0.04, a curve value of 1 and a random multiplier of 1.5 give a width
		// of 0.06.
		width = baseWidth * splineWidthMultiplier * randomWidthMultiplier;
		return width;
	}

	public float Random(float min, float max) {
		// Returns a value in [min, max), since NextDouble returns a value in [0, 1).
		return min + (((float) _random.NextDouble()) * (max - min));
	}
}
