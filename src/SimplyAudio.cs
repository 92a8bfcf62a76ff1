/*
 * Plays one-shot effects and looping sounds from a pool of child SASource slots that grows up to
 * MaxSources. PlayEffect and PlayLoop both take a slot from GetFreeIndex, set its AudioSource from
 * the asset through ConfigSource, and stamp it with a rising PlayID. Three lists run in parallel
 * by slot index: the sources, the time each effect slot becomes free, and each loop slot's
 * configured pitch. GetFreeIndex is the only place these lists grow, and it grows all three
 * together. A loop keeps its slot through PlayingLoop until ReturnLoopSource clears it.
 */
using System.Collections.Generic;
using UnityEngine;

// SimplyAudio, the studio's audio library manager: a pool of SASources (child GameObjects
// with an AudioSource each) that plays SAEffect and SALoop assets.
public class SimplyAudio : SingleBehaviour<SimplyAudio>
{
    public int MaxSources = 32;

    private List<SASource> _sources = new List<SASource>();
    private List<float> _freeTimes = new List<float>();
    private List<float> _basePitches = new List<float>();
    /// <summary>
    /// Each play takes ++_playCount as its PlayID, so a lower PlayID means an older play, and
    /// GetFreeIndex steals the oldest first.
    /// </summary>
    private int _playCount;

    public SASource PlayEffect(SAEffect effect, Vector3 position, float pan = 0, float volume = -1, float pitch = -1)
    {
        if (effect == null)
        {
            return null;
        }

        // Passing null makes GetFreeIndex prefer a free slot whose CurrentLoop is null, as
        // PlayEffect leaves them. A result of -1 means no slot is free, the pool is full, and
        // every slot is looping or marked DontOverride.
        int index = GetFreeIndex(null);
        if (index < 0)
        {
            return null;
        }

        SASource source = _sources[index];
        ConfigSource(source.Source, effect, false, volume, pitch);
        source.Source.panStereo = Mathf.Clamp(effect.Pan + pan, -1, 1);
        source.Trans.position = position;
        source.PlayingLoop = false;
        source.CurrentLoop = null;
        source.ContinueFromLastPosition = false;
        source.DontOverride = effect.DontOverride;
        source.PlayID = ++_playCount;

        AudioClip clip = source.Source.clip;
        // The slot stays busy for the delay plus the clip's real playing time, which is its length
        // divided by |pitch|, with the pitch floored at 0.01. Example: at time 10, with a delay of
        // 0.1, a 2 s clip at pitch 0.5 frees the slot at 14.1. With no clip, only the delay blocks
        // the slot and nothing plays.
        _freeTimes[index] = Time.time + effect.Delay;
        if (clip != null)
        {
            _freeTimes[index] += clip.length / Mathf.Max(Mathf.Abs(source.Source.pitch), 0.01f);
            if (effect.Delay > 0)
            {
                source.PlayDelayed(effect.Delay);
            }
            else
            {
                source.Play();
            }
        }

        return source;
    }

    // Called every frame to keep a loop alive; SASource.Update fades it out and returns it
    // to the pool once LoopFallOff passes without a call.
    public SASource PlayLoop(SALoop loop, SASource current, Vector3 position, float pan = 0, float volume = 1, float pitch = 1)
    {
        if (loop == null)
        {
            return null;
        }

        if (current == null || !current.PlayingLoop || current.CurrentLoop != loop)
        {
            int free = GetFreeIndex(loop);
            if (free < 0)
            {
                return null;
            }

            current = _sources[free];
            ConfigSource(current.Source, loop, true, -1, -1);
            // The configured pitch, random part included, is kept per slot so that each call below
            // scales it afresh instead of compounding.
            _basePitches[free] = current.Source.pitch;
            // A loop slot is kept from reuse by PlayingLoop, not by time, so once it is returned
            // it is free at once.
            _freeTimes[free] = 0;
            current.VolumeMultiplier = current.Source.volume;
            current.Source.volume = 0;
            current.CurrentLoop = loop;
            current.ContinueFromLastPosition = loop.ContinueFromLastPosition;
            current.DontOverride = false;
            current.PlayID = ++_playCount;
            current.FirstLoopTime = Time.time;
            current.PlayingLoop = true;
            if (current.Source.clip != null)
            {
                current.Play();
            }
        }

        current.LastLoopTime = Time.time;
        current.LoopBaseVolume = volume;
        // The pitch is the stored base times this call's pitch, for example 1.2 × 0.5 = 0.6.
        // IndexOf finds current's slot, so current must be a source from this pool.
        current.Source.pitch = _basePitches[_sources.IndexOf(current)] * pitch;
        current.Source.panStereo = Mathf.Clamp(loop.Pan + pan, -1, 1);
        current.Trans.position = position;
        return current;
    }

    public void ReturnLoopSource(SASource source)
    {
        // Clearing PlayingLoop lets GetFreeIndex reuse the slot. CurrentLoop stays set, so the
        // same loop finds this slot first.
        source.Stop();
        source.Source.Stop();
        source.PlayingLoop = false;
    }

    // volume and pitch scale the asset's own values; -1 means the asset's value as it is.
    public static void ConfigSource(AudioSource source, SABase asset, bool loop, float volume, float pitch)
    {
        source.clip = asset.GetRandomClip();
        source.loop = loop;

        float baseVolume = asset.BaseVolume;
        if (asset.RandomVolume)
        {
            // VolumeRange is a random cut in percent
            baseVolume *= 1 - Random.Range(asset.VolumeRange.x, asset.VolumeRange.y) / 100f;
        }
        source.volume = volume < 0 ? baseVolume : baseVolume * volume;

        // PitchOffset is in semitones
        float basePitch = asset.RandomPitch ? Random.Range(asset.PitchRange.x, asset.PitchRange.y) : asset.PitchRange.x;
        // Every 12 semitones doubles the pitch: an offset of 12 gives ×2, and an offset of -12
        // gives ×0.5.
        basePitch *= Mathf.Pow(2, asset.PitchOffset / 12f);
        source.pitch = pitch < 0 ? basePitch : basePitch * pitch;

        source.panStereo = asset.Pan;
        source.priority = asset.Priority;
        source.dopplerLevel = asset.DopplerLevel;
        source.spatialBlend = asset.Is3dSound ? asset.SpatialBlend : 0;
        source.rolloffMode = asset.VolumeRooloffMode;
        source.minDistance = asset.Distance.x;
        source.maxDistance = asset.Distance.y;
        source.spread = asset.Spread;
    }

    // A free source, preferring one that last played the same loop (so ContinueFromLastPosition
    // resumes); a new one while under MaxSources; else the oldest effect that may be overridden.
    private int GetFreeIndex(SALoop loop)
    {
        int index = -1;
        for (int i = 0; i < _sources.Count; i++)
        {
            if (!_sources[i].PlayingLoop && Time.time >= _freeTimes[i])
            {
                if (_sources[i].CurrentLoop == loop)
                {
                    index = i;
                    break;
                }
                if (index < 0)
                {
                    index = i;
                }
            }
        }

        if (index < 0 && _sources.Count < MaxSources)
        {
            GameObject go = new GameObject("SASource " + _sources.Count);
            go.transform.parent = transform;
            SASource source = go.AddComponent<SASource>();
            source.Start();
            _sources.Add(source);
            _freeTimes.Add(0);
            _basePitches.Add(1);
            index = _sources.Count - 1;
        }

        // With the pool full and nothing free, the slot with the lowest PlayID among those neither
        // looping nor DontOverride is cut off. If no slot qualifies, the result stays -1.
        if (index < 0)
        {
            for (int i = 0; i < _sources.Count; i++)
            {
                if (!_sources[i].PlayingLoop && !_sources[i].DontOverride && (index < 0 || _sources[i].PlayID < _sources[index].PlayID))
                {
                    index = i;
                }
            }
        }

        if (index >= 0)
        {
            // Coroutines on the chosen slot are stopped so that none left over from its previous
            // play acts on the new one.
            _sources[index].StopAllCoroutines();
        }
        return index;
    }
}
