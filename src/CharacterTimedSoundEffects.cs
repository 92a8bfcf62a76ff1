/*
 * Asset listing sound effects triggered at set times, along with pan and volume curves and an
 * initial delay.
 */
using UnityEngine;

public class CharacterTimedSoundEffects : ScriptableObject {
  public float startDelay = 1f;
  public AnimationCurve stereoPan;
  public AnimationCurve volume;
  public TimedSoundEffect[] soundEffects;
}

[System.Serializable]
public class TimedSoundEffect {
  public float triggerTime;
  public TimedSoundEffectType soundEffectType;

  /// <summary>
  /// Returns a separate instance holding both field values.
  /// </summary>
  public TimedSoundEffect Clone() {
    return new TimedSoundEffect() { triggerTime = this.triggerTime, soundEffectType = this.soundEffectType };
  }
}
