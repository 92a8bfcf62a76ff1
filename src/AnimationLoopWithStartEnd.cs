/*
 * Holds the start, loop and end clips of one three-part animation.
 */
using UnityEngine;

public class AnimationLoopWithStartEnd {
  public AnimationClip startAnimation;
  public AnimationClip loopAnimation;
  public AnimationClip endAnimation;

  public AnimationLoopWithStartEnd() { }
}
