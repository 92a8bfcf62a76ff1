/*
 * Asset grouping reaction clip replacements under one emotion type.
 */
using UnityEngine;

public class CharacterAnimationVariation : ScriptableObject {
  public CharacterEmotionType characterEmotionType;
  public CharacterAnimationReplacer[] animationReplacers;
}
