/*
 * Wraps an AudioSource added on the first Start and plays, stops, fades or delays it, with
 * coroutines for the fade and delay. While PlayingLoop is set, Update shapes the volume from
 * FirstLoopTime and LastLoopTime using CurrentLoop's fall-in and fall-off, and hands itself to
 * SimplyAudio.Instance.ReturnLoopSource once LastLoopTime is older than the fall-off time. The
 * last stop position is kept so Play can resume from it.
 */
using System.Collections;
using UnityEngine;

public class SASource : MonoBehaviour
{


    public AudioSource Source;
    public Transform Trans;
    public bool PlayingLoop;
    public float FirstLoopTime;
    public float LastLoopTime;

    public float LoopBaseVolume = 1;


    public bool KeepPlaying;

    public bool DontOverride;

    public int PlayID = -1;

    [HideInInspector]
    public float VolumeMultiplier = 1;


    public bool ContinueFromLastPosition;

    public SALoop CurrentLoop;

    bool started;
    float _lastEndingPosition;


    public void Start()
    {
        // Lets callers run Start before Unity does without adding a second AudioSource.
        if (started)
        {
            return;
        }
        started = true;
        Source = gameObject.AddComponent<AudioSource>();
        Trans = transform;
    }

    void Update()
    {
        if (PlayingLoop)
        {
            float currentTime = Time.time;

            // Fall-in ramps from 0 to 1 after the first play and fall-off ramps from 1 to 0 after
            // LastLoopTime; e.g. with both at 0.2, 0.1 s after a refresh that is well past fall-in
            // gives 0.5.
            float loopMultiplier = (1 - (currentTime - LastLoopTime) / CurrentLoop.LoopFallOff) * Mathf.Clamp01((currentTime - FirstLoopTime) / CurrentLoop.LoopFallIn);

            Source.volume = LoopBaseVolume * loopMultiplier * VolumeMultiplier;


            if (currentTime - LastLoopTime > CurrentLoop.LoopFallOff)
            {
                _lastEndingPosition = Source.time;
                SimplyAudio.Instance.ReturnLoopSource(this);
            }
        }
    }

    public void Play()
    {
        StopAllCoroutines();
        if (ContinueFromLastPosition)
        {
            // Modulo wraps a saved position back into the clip, e.g. 7 s on a 5 s clip starts at 2
            // s.
            Source.time = _lastEndingPosition % Source.clip.length;
        }
        else
        {
            Source.time = 0;
        }
        Source.Play();
    }

    public void Stop()
    {
        StopAllCoroutines();
        Source.volume = 0;
        _lastEndingPosition = Source.time;

    }

    public void FadeOut(float duration)
    {
        StopAllCoroutines();
        StartCoroutine(FadeOutCO(duration));
    }

    IEnumerator FadeOutCO(float duration)
    {
        float t = 0;

        float orgVolume = Source.volume;

        while (t < duration)
        {
            t += Time.deltaTime;
            float p = 1 - t / duration;
            Source.volume = p * orgVolume;
            yield return null;
        }
        Source.volume = 0;
    }

    internal void PlayDelayed(float delay)
    {
        StartCoroutine(PlayDelayedCO(delay));
    }

    IEnumerator PlayDelayedCO(float delay)
    {
        yield return new WaitForSeconds(delay);
        Play();
    }

    internal bool IsDone()
    {
        if (Source.clip == null)
        {
            return true;
        }

        // Position zero also counts as done.
        return Source.time >= Source.clip.length || Source.time <= 0;
    }
}
