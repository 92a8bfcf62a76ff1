// Stand-in for Unity's PlayerPrefs, kept in memory.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		/// <summary>
		/// There is no SetInt here, unlike Unity, so every lookup misses.
		/// </summary>
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static bool HasKey(string key) { return values.ContainsKey(key); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static void DeleteAll() { values.Clear(); }
	}
}
