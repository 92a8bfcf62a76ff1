/*
 * Lists the replacement animation clips to use for one reaction type.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class CharacterAnimationReplacer {
  public CharacterReactionType reactionToReplace;
  public List<AnimationClip> animationClip;
}
