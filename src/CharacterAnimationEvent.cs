/*
 * Pairs an animation clip with a CharacterReactionType worked out from the clip's name. The
 * constructor lowercases the name and walks the enum values in declaration order, testing a chain
 * of name rules against each. The first value a rule accepts is kept, and the loop stops there.
 * The enum values are read once into a static cache that every instance shares.
 */
using UnityEngine;
using System;

[Serializable]
public class CharacterAnimationEvent {
  [NonSerialized] private static CharacterReactionType[] _reactionTypes;
  public CharacterReactionType reactionType;
  public AnimationClip animationClip;

  public CharacterAnimationEvent() {}

  public CharacterAnimationEvent(AnimationClip animationClip) {
    this.animationClip = animationClip;
    if (_reactionTypes == null || _reactionTypes.Length == 0) {
      _reactionTypes = (CharacterReactionType[])Enum.GetValues(typeof(CharacterReactionType));
    }

    // animationName is rebuilt from the clip on each pass because later branches rewrite it.
    for (int i = 0; i < _reactionTypes.Length; i++) {
      string animationName = animationClip.name.ToLower();
      string reactionName = _reactionTypes[i].ToString().ToLower();
      // Names without "reaction" lose a fixed-length prefix: a name starting with girl drops six
      // characters and one starting with boy drops five, so girl1_wave_loop becomes wave_loop.
      if (!animationName.Contains("reaction")) {
        if (animationName.StartsWith("girl")) {
          animationName = animationName.Substring("girl1_".Length);
        } else if (animationName.StartsWith("boy")) {
          animationName = animationName.Substring("boy1_".Length);
        }
      }
      bool isAnimationProp = animationName.Contains("props_pose");
      bool isReactionProp = reactionName.Contains("propspose");
      // Main rule: the first four letters of the stripped name (fewer if it is shorter) must match
      // the start of the enum name, ignoring case, and prop poses are kept out of this rule. The
      // checks below then reject near-misses that share those letters. For example, wave_loop is
      // rejected against a member that starts with Wave but has no Loop.
      if (!isAnimationProp && !isReactionProp && string.Compare(animationName, 0, _reactionTypes[i].ToString(), 0, Mathf.Min(animationName.Length, 4), ignoreCase: true) == 0) {
        // Whoa, hacky hack hack for looping animations!
        var animationNameIsLooping = animationName.Contains("loop");
        var reactionNameIsLooping = reactionName.Contains("loop");
        if ((animationNameIsLooping && !reactionNameIsLooping) || (reactionNameIsLooping && !animationNameIsLooping)) {
          continue;
        }
        
        // A chair_move clip ending in _l only pairs with a member ending in left, and the reverse.
        if (animationName.Contains("chair_move") && ((animationName.EndsWith("_l") && !reactionName.EndsWith("left")) || (reactionName.EndsWith("left") && !animationName.EndsWith("_l"))))
        {
          continue;
        }

        // Beard clipping clips must agree with the member on each of the start, idle, loop and end
        // suffixes, and any mismatch skips this member.
        if (animationName.StartsWith("beard") && reactionName.StartsWith("beard") &&
          animationName.Contains("clipping") && (!BothEndsWithCompare(animationName, reactionName, "start") ||
          !BothEndsWithCompare(animationName, reactionName, "idle") ||
          !BothEndsWithCompare(animationName, reactionName, "loop") ||
          !BothEndsWithCompare(animationName, reactionName, "end")))
        {
          continue;
        }

        if ((animationName.Contains("growing") && reactionName.Contains("clipping")) ||
          (animationName.Contains("clipping") && reactionName.Contains("growing")))
        {
          continue;
        }

        reactionType = _reactionTypes[i];
        break;
      } else if (animationName.Contains("reaction") && reactionName.Contains("reaction")) {
        int match = 0;
        if (animationName.Contains("small") && reactionName.Contains("small")) {
          match += 1;
        }
        if (animationName.Contains("big") && reactionName.Contains("big")) {
          match += 1;
        }
        if (animationName.Contains("start") && reactionName.Contains("start")) {
          match += 1;
        }
        if (animationName.Contains("idle") && reactionName.Contains("idle")) {
          match += 1;
        }
        if (animationName.Contains("end") && reactionName.Contains("end")) {
          match += 1;
        }
        if (animationName.Contains("beard") && reactionName.Contains("beard")) {
          match += 1;
        }
        if (animationName.Contains("clipping") && reactionName.Contains("clipping")) {
          match += 1;
        }
        if (animationName.Contains("clothes") && reactionName.Contains("clothes")) {
          match += 1;
        }
        if (animationName.Contains("props") && reactionName.Contains("props")) {
          match += 1;
        }
        if (animationName.Contains("pose") && reactionName.Contains("pose")) {
          match += 1;
        }

        if (match >= 2 && !animationName.Contains("growing")) {
          reactionType = _reactionTypes[i];
          break;
        } else {
          // Fallback: the prefix is stripped here, since it was kept above because the name
          // contains reaction. Then reaction and all underscores are removed, and a member is
          // accepted if its underscore-free name contains what is left.
          if (animationName.StartsWith("girl")) {
            animationName = animationName.Substring("girl1_".Length);
          } else if (animationName.StartsWith("boy")) {
            animationName = animationName.Substring("boy1_".Length);
          }
          animationName = animationName.Replace("reaction", string.Empty);
          animationName = animationName.Replace("_", string.Empty);
          reactionName = reactionName.Replace("_", string.Empty);
          if (reactionName.Contains(animationName)) {
            reactionType = _reactionTypes[i];
            break;
          }
        }
      } else if (isAnimationProp && isReactionProp) {
        if ((animationName.Contains("start") && reactionName.Contains("start")) ||
            (animationName.Contains("end") && reactionName.Contains("end")) ||
            (animationName.Contains("loop") && reactionName.Contains("loop"))) {
          reactionType = _reactionTypes[i];
          break;
        }
      } else if (animationName.Contains("idle_") && reactionName.Contains("idleloop")) {
        reactionType = _reactionTypes[i];
        break;
      } else if (animationName.Contains("_select_") && reactionName.Contains("select")) {
        reactionType = _reactionTypes[i];
        break;
      } else if (animationName.Contains(reactionName)) {
        reactionType = _reactionTypes[i];
        break;
      }
    }
    // A clip that no rule matched keeps the field's default value. A None result is logged.
    if (reactionType == CharacterReactionType.None) {
      Debug.Log(animationClip.name + " is set to reaction type None.");
    }
  }

  /// <summary>
  /// True when both strings end with the suffix or neither does.
  /// </summary>
  private bool BothEndsWithCompare(string s1, string s2, string endsWith) {
    if ((s1.EndsWith(endsWith) && !s2.EndsWith(endsWith)) || (!s1.EndsWith(endsWith) && s2.EndsWith(endsWith))) {
      return false;
    }
    return true;
  }
}
