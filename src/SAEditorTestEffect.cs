/*
 * Plays an SABase effect in edit mode on a hidden, unsaved GameObject and destroys that object
 * once the clip's length has passed. PlayEffect adds and configures an AudioSource, records the
 * start time and the duration in milliseconds, and schedules a check just after the clip ends. The
 * update, GUI and validate callbacks also run CheckKillMe, which ignores looping sources.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class SAEditorTestEffect : MultiBehaviour<SAEditorTestEffect>
{
    private float duration;
    private DateTime startTime;
    private AudioSource src;

    void Start()
    {
        gameObject.hideFlags = HideFlags.HideAndDontSave;
    }

    void LateUpdate()
    {
        CheckKillMe();
    }


    void FixedUpdate()
    {
        CheckKillMe();
    }

    void Update()
    {
        CheckKillMe();
    }

    void OnGUI()
    {
        CheckKillMe();
    }

    void OnValidate()
    {
        CheckKillMe();
    }


    public void CheckKillMe()
    {
        if (src != null && !src.loop)
        {
            if ((DateTime.Now - startTime).TotalMilliseconds > duration)
            {
                KillMe();
            }
        }
    }

    public void PlayEffect(SABase effect, bool loop)
    {

        src = gameObject.AddComponent<AudioSource>();
        SimplyAudio.ConfigSource(src, effect, loop, 1, -1);
        src.Play();

        duration = src.clip.length * 1000;
        startTime = DateTime.Now;
        Invoke("CheckKillMe", src.clip.length + 0.1f);
    }

    public void KillMe()
    {
        DestroyImmediate(gameObject);
    }
}
