/************************************
 * Desc:	HairSalon3 lock filter manager.
 ***********************************/
using UnityEngine;

// ============================================

public class HS3LockFilterManager : SingleBehaviour<HS3LockFilterManager>
{
	/// <summary>
	/// Awake reads each DeviceLockFilter once. When a filter's Passed is true, the low-end or
	/// workaround value goes into the matching non-serialized final field, and other code reads
	/// that field from then on.
	/// </summary>
	[Header("Hair material")]
	public DeviceLockFilter 		lowEndHairFilter;
	public float					alphaCutOffInCharacterSelect = 0.352f;
	public float					alphaCutOffInCharacterSelectLowEnd = 0.118f;
	/// <summary>
	/// NonSerialized, so the computed value is not stored with the scene and only holds a result
	/// after Awake has run.
	/// </summary>
	[System.NonSerialized]
	public float					finalAlphaCutOffInCharacterSelect;	
	public Material 				hairMaterial;
	public Material 				hairMaterialLowEnd;
	[System.NonSerialized]
	public Material 				finalHairMaterial;

	[Header("Antialiasing")]
	public DeviceLockFilter 		antialiasingFilter;
	public int 						antialiasing;
	public int 						antialiasingLowEnd;
	[System.NonSerialized]
	public int 						finalAntialiasing;

	[Header("Load level synchronously")]
	public DeviceLockFilter 		loadLevelSynchronouslyFilter;
	[System.NonSerialized]
	public bool 					loadLevelSynchronously;

	[Header("Android Adreno 2xx GPU")]
	public DeviceLockFilterAndroidGraphicsDevice adrenoFilter;
	[System.NonSerialized]
	public bool						hasAdrenoProblems;
	public Material 				sprayCanMaterial;
	public Material 				sprayCanMaterialAdreno;
	[System.NonSerialized]
	public Material 				finalSprayCanMaterial;

	[Header("Android Tegra 3 GPU")]
	public DeviceLockFilterAndroidGraphicsDevice tegraFilter;
	[System.NonSerialized]
	public bool						hasTegraProblems;

	// ============================================

	private void Awake()
	{
		// Material and cutoff are switched together, so the low-end material is always paired with
		// the low-end cutoff (0.118 instead of 0.352 by default).
		if (lowEndHairFilter.Passed)
		{
			finalHairMaterial = hairMaterialLowEnd;
			finalAlphaCutOffInCharacterSelect = alphaCutOffInCharacterSelectLowEnd;
		}
		else
		{
			finalAlphaCutOffInCharacterSelect = alphaCutOffInCharacterSelect;
			finalHairMaterial = hairMaterial;
		}

		if (antialiasingFilter.Passed)
		{
			finalAntialiasing = antialiasingLowEnd;
		}
		else
		{
			finalAntialiasing = antialiasing;
		}

		loadLevelSynchronously = loadLevelSynchronouslyFilter.Passed;

		// The Adreno result is kept as a public flag and also picks the spray can material.
		hasAdrenoProblems = adrenoFilter.Passed;
		if (hasAdrenoProblems)
		{
			finalSprayCanMaterial = sprayCanMaterialAdreno;
		}
		else
		{
			finalSprayCanMaterial = sprayCanMaterial;
		}

		// Tegra only sets a flag; no asset is swapped here.
		hasTegraProblems = tegraFilter.Passed;
	}
}
