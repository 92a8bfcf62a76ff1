/*
 * Plays a character's timed sound effects in trigger order as time passes. The constructor copies
 * and sorts the effect list. Run, called once per frame, advances its own clock by Time.deltaTime
 * and plays the next effect whose trigger time plus start delay has come. Pan and volume are
 * sampled from curves.
 */
using UnityEngine;
using System.Collections.Generic;

public class TimedSoundEffectRunner {

    private CharacterTimedSoundEffects _timedSoundEffectsReference;
    private List<TimedSoundEffect> _sortedSoundFx;

    private float _startDelay;
    private int _nextIndex;
    private float _currentTime;
    private float _longestTriggerTime;

    private bool _hasFinished;

    private AudioHub _audioHub;

    public TimedSoundEffectRunner(CharacterTimedSoundEffects timedSoundEffects)
    {
        // An empty or missing list marks the runner finished at once, so Run does nothing.
        if(timedSoundEffects.soundEffects == null || timedSoundEffects.soundEffects.Length == 0)
        {
            Debug.LogWarning("The timed sound effects isn't set.");
            _hasFinished = true;
            return;
        }

        _timedSoundEffectsReference = timedSoundEffects;
        _audioHub = Game.Instance.audioManager.audioHub;

        _startDelay = timedSoundEffects.startDelay;

        _sortedSoundFx = new List<TimedSoundEffect>(timedSoundEffects.soundEffects.Length);
        for(int i=0; i<timedSoundEffects.soundEffects.Length; i++)
        {
            // Clones are sorted so the order of the shared source list is left unchanged.
            _sortedSoundFx.Add(timedSoundEffects.soundEffects[i].Clone());
        }

        _sortedSoundFx.Sort(SortByTime);

        // After sorting, the last entry has the largest trigger time. It scales time for the pan
        // and volume curves.
        _longestTriggerTime = _sortedSoundFx[_sortedSoundFx.Count-1].triggerTime;
    }

    private int SortByTime(TimedSoundEffect t1, TimedSoundEffect t2)
    {
        return t1.triggerTime.CompareTo(t2.triggerTime);
    }

    public void Run()
    {
        if (_hasFinished)
            return;

        // At most one effect plays per call, so effects due in the same frame play on consecutive
        // frames. The clock advances after this check, so the first call tests time 0.
        if(_currentTime >= _sortedSoundFx[_nextIndex].triggerTime + _startDelay)
        {
            // Time is normalized against the longest trigger time, and _currentTime includes the
            // start delay. For example, longest 2, delay 0.5 and time 1.5 sample the curves at
            // 0.75.
            float normalizedTime = _currentTime / _longestTriggerTime;
            float stereoPan = _timedSoundEffectsReference.stereoPan.Evaluate(normalizedTime);
            float volume = _timedSoundEffectsReference.volume.Evaluate(normalizedTime);

            SAEffect sa = null;
            switch (_sortedSoundFx[_nextIndex].soundEffectType)
            {
                case TimedSoundEffectType.Footstep:
                    sa = _audioHub.footstepSounds;
                    break;
                case TimedSoundEffectType.Jump:
                    sa = _audioHub.jumpSound;
                    break;
                case TimedSoundEffectType.Land:
                    sa = _audioHub.landingSound;
                    break;
                case TimedSoundEffectType.Sit:
                    sa = _audioHub.sitSound;
                    break;
                // Unmapped types pass a null effect to PlayEffect.
                default:
                    sa = null;
                    break;
            }

            AudioManager.PlayEffect(sa, stereoPan, volume);

            _nextIndex++;
        }

        // The runner finishes as soon as the last effect has played.
        if (_nextIndex >= _sortedSoundFx.Count)
        {
            _hasFinished = true;
            return;
        }

        _currentTime += Time.deltaTime;
    }
}
