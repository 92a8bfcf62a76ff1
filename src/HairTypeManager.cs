/************************************
 * Desc:	Handles hair types in the game.
 ***********************************/
using UnityEngine;

/// <summary>
/// Holds the hair type components and finds them by enum. It also hands out pooled cut-off objects
/// and pooled info records, with a per-frame cap on small cut-offs that LateTick resets.
/// </summary>
public class HairTypeManager : MonoBehaviour
{
	public HairType[] 				hairTypes;
	public HairCutoff 				hairCutOffPrefab;
	private int						_smallCutOffsDone = 0;
	/// <summary>
	/// These defaults are replaced in Init from SharedGameState.
	/// </summary>
	private int						_startIndexForSmallCutOff = 10;
	private int						_maxSmallCutOffsPerFrame = 10;

	private ObjectPool<HairCutoff> 	_hairCutOffsPool;
	[System.NonSerialized]
	private int 					_hairCutOffPoolSize = 80;
	private HairCutOffInfo[] 		_hairCutOffInfoPool;

	// ============================================

	public static HairTypeManager Instance
	{
		// Prefers the game's manager and falls back to the main menu's. When Game.Instance is
		// null, MainMenuManager.Instance is dereferenced directly.
		get {
			if (Game.Instance != null)
			{
				return Game.Instance.hairTypeManager;
			}
			else
			{
				return MainMenuManager.Instance.hairTypeManager;
			}
		}
	}

	// ============================================

	public static bool HairTypeHasPopTransition(HairTypeEnum hairType)
	{
		HairTypeManager hairTypeManager = Instance;
		if (hairTypeManager != null)
		{
			// Returns the flag of the first matching entry; no match or no manager gives false.
			for (int i = 0; i < hairTypeManager.hairTypes.Length; ++i)
			{
				HairType curHairType = hairTypeManager.hairTypes[i];
				if (curHairType.hairType == hairType)
				{
					return curHairType.popTransition;	
				}
			}
		}
		return false;
	}

	// ============================================

	public void Init(Transform parentTransform)	
	{
		// Per-type Init and the pools only run in play mode, so an edit-mode call leaves both
		// pools null.
		if (Application.isPlaying)
		{
			for (int i = 0; i < hairTypes.Length; ++i)
			{
				hairTypes[i].Init();
			}

			_hairCutOffInfoPool = new HairCutOffInfo[_hairCutOffPoolSize];
			for (int i = 0; i < _hairCutOffPoolSize; i++)
			{
				_hairCutOffInfoPool[i] = new HairCutOffInfo();
			}
			_hairCutOffsPool = new ObjectPool<HairCutoff>(hairCutOffPrefab, _hairCutOffPoolSize, parentTransform, true);

			// The start index is 75% of points per hair and the cap is 40% of the cutoffs. For
			// example, 20 points gives 15, and 50 cutoffs gives 20.
			_startIndexForSmallCutOff = (int) (SharedGameState.numberOfPointsPerHair * 0.75f);
			_maxSmallCutOffsPerFrame = (int) (SharedGameState.Instance.numberOfCutoffs * 0.4f);
		}
	}

	// ============================================

	public void Unsetup()
	{
		// Drops both pool references, so GetHairCutoff and GetHairCutoffInfo need Init again
		// before further use.
		if (_hairCutOffsPool != null)
		{
			_hairCutOffsPool = null;
			_hairCutOffInfoPool = null;
		}
	}

	// ============================================

	public void LateTick()
	{
		// Resets the small cut-off count that GetHairCutoffInfo caps.
		_smallCutOffsDone = 0;
	}

	// ============================================

	public HairCutoff GetHairCutoff()
	{
		return _hairCutOffsPool.Get ();
	}

	// ============================================

	public HairType GetHairType(HairTypeEnum hairTypeEnum)
	{
		for (int i = 0; i < hairTypes.Length; ++i)
		{
			if (hairTypes[i].hairType == hairTypeEnum)
			{
				return hairTypes[i];
			}
		}
		// Returns null when no hair type matches.
		return null;
	}

	// ============================================

	public HairCutOffInfo GetHairCutoffInfo(Hair h, Vector3 cutDirection, int startIndex)
	{
		// A cut starting past the start index counts as small. Because the check is strictly
		// greater, the cap plus one small cuts pass between resets before null is returned.
		bool canBeSmall = startIndex > _startIndexForSmallCutOff;
		if (canBeSmall && _smallCutOffsDone > _maxSmallCutOffsPerFrame)
		{
			return null;
		}

		for (int i = 0; i < _hairCutOffPoolSize; i++)
		{
			HairCutOffInfo cutOff = _hairCutOffInfoPool[i];
			bool free = false;
			// The free flag is tested and claimed under a lock on the record, so two callers
			// cannot claim the same record.
			lock (cutOff)
			{
				if (cutOff.isFree)
				{
					cutOff.isFree = false;
					free = true;
				}
			}
			if (free)
			{
				// When SetHairCutOffInfo returns false, the search moves to the next record, and
				// the small count only rises on success.
				if (cutOff.SetHairCutOffInfo(h, cutDirection, startIndex))
				{
					if (canBeSmall)
					{
						_smallCutOffsDone++;
					}
					return cutOff;
				}
			}
		}

		return null;
	}
}
