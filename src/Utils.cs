using UnityEngine;

// The game's small static helpers.
public static class Utils
{
	// An instance of the prefab under parent (may be null), keeping the prefab's local position, rotation and scale.
	public static GameObject InstantiateAndParent(GameObject prefab, Transform parent)
	{
		GameObject instance = Object.Instantiate(prefab);
		// Passing false keeps the prefab's local values under the new parent instead of preserving
		// its world pose.
		instance.transform.SetParent(parent, false);
		return instance;
	}

	public static T InstantiateAndParent<T>(T prefab, Transform parent) where T : Component
	{
		T instance = Object.Instantiate(prefab);
		instance.transform.SetParent(parent, false);
		return instance;
	}

	public static Vector2 XY(Vector3 v)
	{
		return new Vector2(v.x, v.y);
	}

	// Distance from p to the segment a-b.
	public static float SegmentToPointDistance(Vector2 a, Vector2 b, Vector2 p)
	{
		Vector2 ab = b - a;
		float lengthSqr = ab.sqrMagnitude;
		// A zero-length segment measures to a. Clamping t makes points beyond either end measure
		// to the nearer end. Example: a (0,0), b (2,0), p (3,1) gives t 1.5, clamped to 1, and a
		// distance of √2 ≈ 1.41.
		float t = lengthSqr > 0f ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / lengthSqr) : 0f;
		return Vector2.Distance(p, a + ab * t);
	}

	// The first descendant of parent with that name (depth first), or null.
	public static Transform FindChildRecursively(Transform parent, string name)
	{
		// parent itself is never matched. A deep match in an earlier branch wins over a shallower
		// match in a later branch.
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if (child.name == name)
			{
				return child;
			}

			Transform found = FindChildRecursively(child, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	// Shuffles in place (Fisher-Yates).
	public static void ShuffleArray<T>(T[] array)
	{
		for (int i = array.Length - 1; i > 0; i--)
		{
			// The int Range excludes its maximum, so j runs 0..i, including i itself, which is
			// required for every order to be equally likely.
			int j = Random.Range(0, i + 1);
			T tmp = array[i];
			array[i] = array[j];
			array[j] = tmp;
		}
	}
}
