/*
 * Cycles through photo faces, handing out idle clips and transitions in turn. photoFaces must not
 * be empty.
 */
using UnityEngine;
using System;

[Serializable]
public class CharacterPhotoFaces {
  public CharacterPhotoFaceItem[] photoFaces;
  private int _currentPhotoFaceIdle;
  private int _currentPhotoFaceTransition = -1;
  private SAEffect _currentPhotoFaceVoice;

  public AnimationClip GetNextTransition() {
    // The first transition comes from the last face, so with three faces the order is 2, 0, 1, 2.
    if (_currentPhotoFaceTransition < 0) {
      _currentPhotoFaceTransition = photoFaces.Length - 1;
    }
    var transition = photoFaces[_currentPhotoFaceTransition].transitionToNext;
    _currentPhotoFaceTransition = (_currentPhotoFaceTransition + 1) % photoFaces.Length;
    return transition;
  }

  public AnimationClip GetNextIdle() {
    var face = photoFaces[_currentPhotoFaceIdle].idle;
    // Remembers this face's voice for GetNextVoice, which returns null before the first idle.
    _currentPhotoFaceVoice = photoFaces[_currentPhotoFaceIdle].voice;
    _currentPhotoFaceIdle = (_currentPhotoFaceIdle + 1) % photoFaces.Length;
    return face;
  }

  public SAEffect GetNextVoice() {
    return _currentPhotoFaceVoice;
  }
}

[Serializable]
public class CharacterPhotoFaceItem {
  public AnimationClip transitionToNext;
  public AnimationClip idle;
  [HideInInspector]
  public SAEffect voice;
}
