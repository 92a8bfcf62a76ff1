/*
 * Hands out a cycling sequence of hair, animation and voice picks for one character type.
 * ShuffleIndexes must run first. It builds a shuffled order of array positions for hair and
 * animations, and asks the voice set to shuffle too. GetNextRandomVariation then walks those
 * orders one step per call, wrapping around, and bundles the picks into a CharacterVariation. The
 * instantiated character fields are filled at run time by the menu loader and are kept out of
 * serialization.
 */
using System;
using UnityEngine;

[System.Serializable]
public  class CharacterVariations{
	public SerializedCharacter[] hairVariations;
	public CharacterVoiceVariations voiceVariations;

	private int[] _shuffledHairIndexes;
	private int _currentHairShuffleIndex;


	public CharacterAnimationVariation[] animationVariations;
	private int[] _shuffledAnimationIndexes;
	private int _currentAnimationShuffleIndex;

	[NonSerialized]
	public GameObject instantiatedCharacterGO;
	[NonSerialized]
	public Character instantiatedCharacter;


	public void ShuffleIndexes()
	{
		if(hairVariations != null && hairVariations.Length > 0)
		{
			// The order is rebuilt only when it is missing or the array length has changed, so
			// repeated calls keep the current order and position instead of reshuffling.
			if(_shuffledHairIndexes == null || _shuffledHairIndexes.Length != hairVariations.Length)
			{
				_shuffledHairIndexes = new int[hairVariations.Length];
				for(int i=0; i<_shuffledHairIndexes.Length; i++)
				{
					_shuffledHairIndexes[i] = i;
				}
				Utils.ShuffleArray(_shuffledHairIndexes);
			}
		}
		if(animationVariations != null && animationVariations.Length > 0)
		{
			if(_shuffledAnimationIndexes == null || _shuffledAnimationIndexes.Length != animationVariations.Length)
			{
				_shuffledAnimationIndexes = new int[animationVariations.Length];
				for(int i=0; i<_shuffledAnimationIndexes.Length; i++)
				{
					_shuffledAnimationIndexes[i] = i;
				}
				Utils.ShuffleArray(_shuffledAnimationIndexes);
			}
		}
		voiceVariations.ShuffleVoiceIndexes();
	}

	public CharacterVariation GetNextRandomVariation()
	{
		CharacterVariation cv = new CharacterVariation();
			// Each hair appears once per cycle. With three hairs shuffled to [2,0,1], successive
			// calls yield 2, 0, 1, 2 and so on, because the order is never reshuffled here. Before
			// ShuffleIndexes the array is null and hairVariation stays null.
			if(_shuffledHairIndexes != null && _shuffledHairIndexes.Length > 0)
			{
				int ri = _shuffledHairIndexes[_currentHairShuffleIndex];
				cv.hairVariation = hairVariations[ri];
				_currentHairShuffleIndex = (_currentHairShuffleIndex+1)%hairVariations.Length;
			}
			if(_shuffledAnimationIndexes != null && _shuffledAnimationIndexes.Length > 0)
			{
				int ri = _shuffledAnimationIndexes[_currentAnimationShuffleIndex];
				cv.animationVariation = animationVariations[ri];
				_currentAnimationShuffleIndex = (_currentAnimationShuffleIndex+1)%animationVariations.Length;
			}
		// The voice follows the chosen animation's emotion and falls back to Neutral when no
		// animation was picked.
		cv.voiceVariation = voiceVariations.GetNextRandomVoice(cv.animationVariation != null ? cv.animationVariation.characterEmotionType : CharacterEmotionType.Neutral);
		return cv;
	}

	public bool HasHairVariations()
	{
		return (hairVariations != null && hairVariations.Length > 0);
	}
	public bool HasAnimationVariations()
	{
		return (animationVariations != null && animationVariations.Length > 0);
	}
}

public class CharacterVariation
{
	public SerializedCharacter hairVariation;
	public CharacterAnimationVariation animationVariation;
	public CharacterVoice voiceVariation;
}
