/*
 * Asset pairing voice effects with the photo pose indexes they belong to.
 */
using UnityEngine;
using System;

public class CharacterPhotoPoseVoices : ScriptableObject {
  public PhotoPoseVoice[] voices;
}
[Serializable]
public class PhotoPoseVoice {
  public SAEffect voice;
  public int poseIndex;
}
