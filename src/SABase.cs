/*
 * ScriptableObject holding a sound's clips and playback settings; GetRandomClip draws clips at
 * random without repetition from a pool until every clip has been used, then refills the pool.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SABase : ScriptableObject
{
    public AudioClip[] Clips;

    private List<AudioClip> UnusedClips;



    [MinMaxRange(0f, 10f)]
    public Vector2 PitchRange = new Vector2(1, 1);

    [Range(-10, 10)]
    public float PitchOffset;

    public bool RandomPitch;

    [Range(1, 255)]
    public int Priority = 128;

    [Range(0, 1)]
    public float BaseVolume = 1;

    public bool RandomVolume;


    [MinMaxRange(0f, 50f)]
    public Vector2 VolumeRange;

    [Range(-1, 1)]
    public float Pan;

    [Range(0, 5)]
    public float DopplerLevel = 1;

    public bool Is3dSound;


    public AudioRolloffMode VolumeRooloffMode;

    [MinMaxRange(0f, 1000f)]
    public Vector2 Distance = new Vector2(1, 500);

    [Range(0, 1)]
    public float SpatialBlend = 1;

    [Range(0, 360)]
    public float Spread;



    private void Awake()
    {
        UnusedClips = new List<AudioClip>(Clips);
    }

    internal AudioClip GetRandomClip()
    {
        if (Clips.Length == 0)
        {
            return null;
        }

        if (Clips.Length == 1)
        {
            return Clips[0];
        }

        // Refills when empty or when Awake has not built the pool; e.g. with three clips, three
        // calls return each clip once and the fourth call starts a new cycle.
        if (UnusedClips == null || UnusedClips.Count == 0)
        {
            UnusedClips = new List<AudioClip>(Clips);
        }

        int index = Random.Range(0, UnusedClips.Count);
        AudioClip clip = UnusedClips[index];
        // Remove drops only the first matching entry, so a clip listed twice in Clips can be drawn
        // twice per cycle.
        UnusedClips.Remove(clip);

        return clip;
    }
}
