/*
 * Sends analytics events through MelreDor.Facade.TrackEvent and samples the frame rate for session
 * statistics. Static wrappers forward to the singleton instance. Logging begins at Start after a
 * one second wait; then every half second Update stores the rounded mean FPS of that interval and
 * tracks the lowest sample. When the application pauses, the mean of all samples and the lowest
 * sample are sent as events.
 */
using UnityEngine;
using System.Collections.Generic;
using MelreDor;

public class MixpanelEventTracking : SingleBehaviour<MixpanelEventTracking>
{
    bool _logFPS;
    float _timeCalledToStartLog;
    float _FPSaccumulatedFpsOverInterval;
    int _FPSframesOverInterval;
    float _FPSnextInterval;
    float _logWaitToStart = 1f;

    List<int> _fpsLog = new List<int>();
    /// <summary>
    /// Starts at 60, so a session whose samples all stay at or above 60 reports 60.
    /// </summary>
    int _lowestFPS = 60;

    float _FPSupdateInterval = 0.5f;

    /// <summary>
    /// Both overloads send through the same call; the second only wraps a single name and value in
    /// a one-entry dictionary.
    /// </summary>
    public static void LogEvent(string eventName, Dictionary<string, object> data)
    {
        MelreDor.Facade.TrackEvent(eventName, data, true);
    }

    public static void LogEvent(string eventName, string dataName, object dataValue)
    {
        MelreDor.Facade.TrackEvent(eventName, new Dictionary<string, object>{ { dataName, dataValue } }, true);
    }

    public static void LogCharacterSelected()
    {
        string characterName = CharacterManager.characterToLoadPrefab.name;
        // "None" is sent when the chosen variation has no hair.
        string hairName = CharacterManager.characterVariationToLoad.hairVariation != null ? CharacterManager.characterVariationToLoad.hairVariation.name : "None";

        LogEvent("Character Selected",
            new Dictionary<string, object> {
                { "Character Name", characterName },
                { "Hair Name", hairName }
            });
    }

    public static void LogPhotoTaken()
    {
        
        string characterName = CharacterManager.characterToLoadPrefab.name;

        var characterClothIsOn = Game.Instance.characterManager.characterInstance.characterClothes.GetCloth();

        string clothesName = characterClothIsOn != null ? characterClothIsOn.name : "NullCloth";

        LogEvent("Photo Taken",
            new Dictionary<string, object> {
                { "Character Name", characterName },
                { "Clothes Name", clothesName }
            });
        
    }

    public static void LogMedianFPS()
    {
        LogEvent("Performance-FPS-Median", "Session Median FPS", MixpanelEventTracking.Instance._GetMedianFPS());
    }

    public static void LogLowestFPS()
    {
        if (Game.Instance != null)
        {
            // Sent as the lowest sample, a space and the selected tool type in one string; nothing
            // is sent when no Game instance exists.
            LogEvent("Performance-FPS-Lowest", "Session Lowest FPS", MixpanelEventTracking.Instance._lowestFPS + " " + Game.Instance.toolManager.selectedTool.type.ToString() );
        }
    }

    public static void StartFPSLog()
    {
        MixpanelEventTracking.Instance._StartFPSLog();
    }

    public static void StopFPSLog()
    {
        MixpanelEventTracking.Instance._StopFPSLog();
    }

    public static int GetLowestFPS()
    {
        return MixpanelEventTracking.Instance._lowestFPS;
    }

    public static int GetMedianFPS()
    {
        return MixpanelEventTracking.Instance._GetMedianFPS();
    }




    /// <summary>
    /// Restarting resets the wait and the interval timer but keeps the stored samples, the partial
    /// sum, the frame count and the lowest value.
    /// </summary>
    void _StartFPSLog(float waitToStartTime = 1f)
    {
        _logWaitToStart = waitToStartTime;

        _timeCalledToStartLog = Time.time;
        _FPSnextInterval = _FPSupdateInterval;
        _logFPS = true;
    }

    void _StopFPSLog()
    {
        _logFPS = false;
    }


    /// <summary>
    /// Returns the integer mean of all samples, truncated: samples 59, 60 and 30 sum to 149, and
    /// 149/3 gives 49; an empty log gives 0.
    /// </summary>
    int _GetMedianFPS()
    {
        if (_fpsLog == null || _fpsLog.Count == 0)
        {
            return 0;
        }

        int total = 0;

        for (int i = 0; i < _fpsLog.Count; i++)
        {
            total += _fpsLog[i];
        }

        return total/_fpsLog.Count;
    }

    void Start ()
    {
        _StartFPSLog();
    }

    void Update()
    {
        // No sampling happens until the wait after the last start has passed.
        if (_logFPS && Time.time > _timeCalledToStartLog + _logWaitToStart)
        {
            _FPSnextInterval -= Time.deltaTime;
            _FPSaccumulatedFpsOverInterval += Time.timeScale / Time.deltaTime;
            ++_FPSframesOverInterval;

            if (_FPSnextInterval <= 0f)
            {
                int FPS = Mathf.RoundToInt(_FPSaccumulatedFpsOverInterval / _FPSframesOverInterval);

                _fpsLog.Add(FPS);

                if (FPS < _lowestFPS)
                {
                    _lowestFPS = FPS;
                }

                _FPSnextInterval = _FPSupdateInterval;
                _FPSaccumulatedFpsOverInterval = 0f;
                _FPSframesOverInterval = 0;
            }
        }
    }

    void OnApplicationPause(bool pause)
    {
        // Events are sent only when the application pauses, not when it resumes.
        if (!pause)
        {
            return;
        }

        LogMedianFPS();
        LogLowestFPS();
    }
}
