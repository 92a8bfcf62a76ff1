/*
 * Hands out voices per emotion without repeating one within a cycle. ShuffleVoiceIndexes builds,
 * for each voice set, a shuffled permutation of its voice indexes and a cursor. GetNextRandomVoice
 * returns the voice under the set's cursor, then advances the cursor and wraps it at the end,
 * repeating the same order. ShuffleVoiceIndexes must run before GetNextRandomVoice.
 */
using System;
using UnityEngine;

// The voices a character can get, one set per emotion; each set is cycled in a shuffled order.
[Serializable]
public class CharacterVoiceVariations
{
	[Serializable]
	public class VoiceSet
	{
		public CharacterEmotionType emotionType;
		public CharacterVoice[] voices;
	}

	public VoiceSet[] voiceSets = new VoiceSet[0];

	[NonSerialized]
	private int[][] _shuffledVoiceIndexes;
	[NonSerialized]
	private int[] _currentVoiceShuffleIndexes;

	public void ShuffleVoiceIndexes()
	{
		// Returns early when the arrays already match the set count, so shuffled orders and
		// cursors survive repeated calls.
		if (_shuffledVoiceIndexes != null && _shuffledVoiceIndexes.Length == voiceSets.Length)
		{
			return;
		}

		_shuffledVoiceIndexes = new int[voiceSets.Length][];
		_currentVoiceShuffleIndexes = new int[voiceSets.Length];
		for (int s = 0; s < voiceSets.Length; s++)
		{
			int count = voiceSets[s].voices == null ? 0 : voiceSets[s].voices.Length;
			_shuffledVoiceIndexes[s] = new int[count];
			for (int i = 0; i < count; i++)
			{
				_shuffledVoiceIndexes[s][i] = i;
			}
			Utils.ShuffleArray(_shuffledVoiceIndexes[s]);
		}
	}

	public int EmotionToVoiceIndex(CharacterEmotionType emotionType)
	{
		for (int i = 0; i < voiceSets.Length; i++)
		{
			if (voiceSets[i].emotionType == emotionType)
			{
				return i;
			}
		}
		Debug.LogWarning("No voice set for emotion " + emotionType + ", using the first one.");
		// An unmatched emotion falls back to set 0, e.g. with sets Happy and Grumpy, asking for
		// Neutral uses Happy.
		return 0;
	}

	public CharacterVoice GetNextRandomVoice(CharacterEmotionType emotionType)
	{
		if (voiceSets.Length == 0)
		{
			return null;
		}

		int set = EmotionToVoiceIndex(emotionType);
		int[] order = _shuffledVoiceIndexes[set];
		if (order.Length == 0)
		{
			return null;
		}

		CharacterVoice voice = voiceSets[set].voices[order[_currentVoiceShuffleIndexes[set]]];
		// With three voices shuffled to 2, 0, 1, successive calls return voices 2, 0 and 1, then 2
		// again; the order is not reshuffled when it wraps.
		_currentVoiceShuffleIndexes[set] = (_currentVoiceShuffleIndexes[set] + 1) % order.Length;
		return voice;
	}
}
