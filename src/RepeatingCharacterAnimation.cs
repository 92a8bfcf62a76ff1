/*
 * Plays a list of clips one after another at random intervals on a character's Animation. The
 * constructor keeps only the clips the Animation holds and restricts each one to the named child
 * transforms, with the given layer and weight. CheckAnimationDidFinish is called each frame: it
 * waits, plays a clip, and on finish advances to the next one.
 */
using UnityEngine;
using System.Collections.Generic;

public class RepeatingCharacterAnimation {
  private List<string> _animationNames;
  private bool _isPlaying;
  private float _timePassed;
  private float _timeForNextAnimation;
  private int _currentIndex;
  private bool _shouldCrossFadeToIdle;
  private float _normalizedBreakTime;
  private float _interval;
  private Animation _animation;
  private Character _characterInstance;

  public RepeatingCharacterAnimation(GameObject target, List<string> animationNames, List<string> objectNames, int layer, float weight, bool crossFadeToIdle, float interval, float breakTime) {
    _animationNames = new List<string>(animationNames);
    _shouldCrossFadeToIdle = crossFadeToIdle;
    _normalizedBreakTime = breakTime;
    _interval = interval;
    _characterInstance = target.GetComponentInParent<Character>();
    _animation = target.GetComponent<Animation>();
    if (_animation != null) {
      for (var j = 0; j < animationNames.Count; j++) {
        string animationName = animationNames[j];
        if (_animation[animationName] == null) {
          _animationNames.Remove(animationName);
          continue;
        }
        // A missing child logs an error and returns at once, leaving later clips unconfigured and
        // the first wait at 0.
        for (var i = 0; i < objectNames.Count; i++) {
          Transform trans = Utils.FindChildRecursively(target.transform, objectNames[i]);
          if (trans == null) {
            Debug.LogError(objectNames[i] + " not found! on " + target.name);
            return;
          }
          _animation[animationName].AddMixingTransform(trans);
        }
        _animation[animationName].layer = layer;
        _animation[animationName].weight = weight;
      }
    }
    // Waits last from 1 to 1 + interval seconds, so with interval 4 they fall between 1 and 5.
    _timeForNextAnimation = 1 + (UnityEngine.Random.value * _interval);
  }

  public bool CheckAnimationDidFinish(float dt) {
    if (_animation == null) {
      return false;
    }
    if (_isPlaying) {
      // A clip counts as finished once its normalized time passes the break time, for example 0.9.
      // The index then wraps to 0 after the last clip, and the return value tells the caller
      // whether to crossfade to idle.
      if (_animation[_animationNames[_currentIndex]].normalizedTime > _normalizedBreakTime) {
        _isPlaying = false;
        _timeForNextAnimation = 1 + (UnityEngine.Random.value * _interval);
        _timePassed = 0;
        _currentIndex += 1;
        if (_currentIndex >= _animationNames.Count) {
          _currentIndex = 0;
        }
        return _shouldCrossFadeToIdle;
      } else {
        return false;
      }
    } else {
      if (Game.Instance != null) {
        // The wait is frozen while the tool manager reports a touch.
        if (Game.Instance.toolManager.HasTouch()) {
          return false;
        }
      }

      _timePassed += dt;
      if (_timePassed >= _timeForNextAnimation) {
        _animation.CrossFade(_animationNames[_currentIndex], 0.1f, PlayMode.StopAll);
        _isPlaying = true;
      }
      return false;
    }
  }

  /// <summary>
  /// Stops the current clip without advancing the index or drawing a new wait, so the same clip
  /// plays again after the same wait.
  /// </summary>
  public void StopAnimation() {
    _animation.Stop(_animationNames[_currentIndex]);
    _timePassed = 0;
    _isPlaying = false;
  }
}
