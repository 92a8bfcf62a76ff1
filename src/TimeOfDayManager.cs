/*
 * Picks a time-of-day look and a weather from the current or debug date. It spawns their
 * descriptor prefabs from Resources under the given parent and tints the background and sky
 * materials. Setup reads the static hour, day and month and fills any still at -1 from the clock,
 * so SetDebugDate has effect only if called before Setup. The weather roll is kept in static
 * fields and reused when Setup runs again within 30 seconds, unless OnPause has reset the timer.
 * Unsetup restores the original colours, destroys the spawned objects and returns the date fields
 * to -1.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;

public class TimeOfDayManager : MonoBehaviour {

    [Header("Time of day")]
    public TimeOfDayContent[] timeOfDays;

    [Header("Weather")]   
    public WeatherContent[] weathers;
    [NonSerialized] public static bool darkDayTime;
    [NonSerialized] public static int _hour = -1;
    [NonSerialized] public static int _day = -1;
    [NonSerialized] public static int _month = -1;
    public string resourcesFolderName = "TimeOfDays/";

    TimeOfDayDescriptor _timeOfDayInstance;
    WeatherDescriptor _weatherInstance;
    Material _backgroundMaterial;
    Color _backgroundMaterialOriginalColor;
    Material _skyMaterial;
    Color _skyMaterialOriginalColor;
    /// <summary>
    /// Starts far in the past so the first Setup always rolls a weather.
    /// </summary>
    [NonSerialized] static float lastWeatherUpdateTime = -1000000f;
    [NonSerialized] static WeatherContent currentWeather = null;
    public void SetDebugDate(int hour, int day, int month) {
        _hour = hour;
        _day = day;
        _month = month;
    }

    public void Setup (Transform trans) {
        BackgroundManager bg = Game.Instance.backgroundManager;
        _backgroundMaterial = bg.tintMaterial;
        // The original colours are saved because these materials are tinted in place. Unsetup
        // writes the colours back.
        _backgroundMaterialOriginalColor = _backgroundMaterial.color;
        _skyMaterial = bg.skyTintMaterial;
        _skyMaterialOriginalColor = _skyMaterial.color;
        darkDayTime = false;

        DateTime dateTime = DateTime.Now;
        if (_hour == -1) _hour = dateTime.Hour;
        if (_day == -1) _day = dateTime.Day;
        if (_month == -1) _month = dateTime.Month;

        TimeOfDayContent selectedTimeOfDay = null;
        // Finds the first entry starting after the hour and takes the one before it, wrapping to
        // the last entry at index 0. With start times 6, 12 and 20, hour 14 picks 12 and hour 3
        // wraps to 20. Hour 22 matches nothing, so the loop leaves the last entry, 20.
        for (int i = 0; i < timeOfDays.Length; i++)
        {
            selectedTimeOfDay = timeOfDays[i];
            if (selectedTimeOfDay.startTime > _hour) {
                if (i == 0) {
                    i = timeOfDays.Length - 1;
                }
                else {
                    i -= 1;
                }
                selectedTimeOfDay = timeOfDays[i];
                break;
            }
        }

        if (selectedTimeOfDay != null) {
            // The prefab is looked up by the entry's name inside resourcesFolderName. A missing
            // asset leaves the materials untouched.
            TimeOfDayDescriptor timeOfDayDescriptor = Resources.Load<TimeOfDayDescriptor>(resourcesFolderName + selectedTimeOfDay.name);
            if (timeOfDayDescriptor != null) {
                _timeOfDayInstance = Utils.InstantiateAndParent(timeOfDayDescriptor.gameObject, trans).GetComponent<TimeOfDayDescriptor>();
                _timeOfDayInstance.transform.position = Vector3.zero; 
                bg.skyMeshFilter.sharedMesh = _timeOfDayInstance.backgroundMesh;                
                _backgroundMaterial.color = _timeOfDayInstance.tintColor;                
                if (timeOfDayDescriptor.dark) darkDayTime = true;
            }
        }
        
        WeatherContent weather = null;
        if (Time.realtimeSinceStartup - lastWeatherUpdateTime < 30f) {
            weather = currentWeather;
        }
        else {
            lastWeatherUpdateTime = Time.realtimeSinceStartup;
            // Builds cumulative thresholds. With weights 1 and 2 the entries get 1 and 3, and a
            // random value in [0, 3] picks the first entry at or below 1, otherwise the second. A
            // zero weight adds nothing, so it shares the previous threshold and the earlier entry
            // wins. A leading zero-weight entry has threshold 0 and fails the > 0 test.
            float totalProbabilities = 0f;
            for (int i = 0; i < weathers.Length; i++)
            {
                WeatherContent weatherContent = weathers[i];
                float probability = weatherContent.GetProbability(_month, _day, _hour);
                if (probability > 0f) {
                    totalProbabilities += probability;
                }
                else {
                    weatherContent.startProbability = -1f;
                }
                weatherContent.startProbability = totalProbabilities;
            }

            float wDecisionValue = UnityEngine.Random.Range(0f, totalProbabilities);                            
            for (int i = 0; i < weathers.Length; i++)
            {
                WeatherContent weatherContent = weathers[i];
                if (weatherContent.startProbability > 0f && wDecisionValue <= weatherContent.startProbability) {
                    weather = weatherContent;
                    break;
                }
            }           
        }
        // This is stored even when it is null, so a roll that chose nothing is also reused for 30
        // seconds.
        currentWeather = weather;

        if (weather != null) {
            WeatherDescriptor weatherDescriptor = Resources.Load<WeatherDescriptor>(resourcesFolderName + weather.name);
            if (weatherDescriptor != null) { 
                _weatherInstance = Utils.InstantiateAndParent<WeatherDescriptor>(weatherDescriptor, trans).GetComponent<WeatherDescriptor>();
                _weatherInstance.transform.position = Vector3.zero;
                // The background ends up with the time-of-day tint multiplied by the weather tint,
                // while the sky takes the weather tint alone.
                _backgroundMaterial.color *= _weatherInstance.tintColor;                
                _skyMaterial.color = _weatherInstance.tintColor;
                if (weatherDescriptor.dark) darkDayTime = true;
            }
        }
    }

    public void OnPause (bool pause) {
        // Pushing the timestamp back makes the next Setup roll a new weather instead of reusing
        // the cached one.
        lastWeatherUpdateTime = -10000f;
    }
    
    public void Unsetup() {

        // The date fields are static, so they are reset here, even outside play mode, to let the
        // next Setup read the clock again.
        _hour = -1;
        _month = -1;
        _day = -1;
        //Apparently a TimeOfDay or Weather manager isn't used in the editor, unsetup comes before Setup.
        if (!Application.isPlaying) return;

        if (_backgroundMaterial != null) {
            _backgroundMaterial.color = _backgroundMaterialOriginalColor;
            _backgroundMaterial = null;
        }
        if (_skyMaterial != null) {
            _skyMaterial.color = _skyMaterialOriginalColor;
            _skyMaterial = null;
        }
        if (_timeOfDayInstance != null) {
            Destroy(_timeOfDayInstance.gameObject);
        }
        if (_weatherInstance != null) {
            Destroy(_weatherInstance.gameObject);
        }
        _weatherInstance = null;
        _timeOfDayInstance = null;
    }
}

[System.Serializable]
public class TimeOfDayContent {
    public string name;
    public float startTime = -1.0f;
    public bool enabled = true;
}

[System.Serializable]
public class WeatherContent {
    public string name;
    [NonSerialized] public float startProbability;
    public ProbabilityTemporalModifier[] probabilityModifiers;
    public float probability = 1f;
    public bool enabled = true;

    public float GetProbability(int month, int day, int hour) {
        float mProbability = probability;
        if (probabilityModifiers != null) {
            for (int i = 0; i < probabilityModifiers.Length; i++)
            {
                ProbabilityTemporalModifier mod = probabilityModifiers[i];
                // The first modifier whose range holds the date replaces the base probability, so
                // the order of the modifiers decides overlaps.
                if (mod.ContainsDate(month, day)) {
                    mProbability = mod.probability;
                    break;
                }                
            }            
        }
        return mProbability;  
    }
}

[System.Serializable]
public class ProbabilityTemporalModifier {

    [System.Serializable]
    public class CustomDate {
        public enum MonthEnum { None = -1, January, February, March, April, May, June, July, August, September, October, November, December };
        public MonthEnum month;
        public int day = -1;
    }

    public float probability;
    public CustomDate startDate;
    public CustomDate endDate;

    /// <summary>
    /// Month numbers are 1-based while MonthEnum puts January at 0, hence the minus one. The day is
    /// only checked in the boundary months. For 10 March to 5 May, 1 April matches and 5 March does
    /// not. A range from December to January never matches, since its start month exceeds its end
    /// month.
    /// </summary>
    public bool ContainsDate(int dateMonth, int dateDay) {

        int monthIndex = dateMonth - 1;
        if ((int)startDate.month <= monthIndex && (int)endDate.month >= monthIndex) {
            if (((int)startDate.month < monthIndex || startDate.day <= dateDay) && ((int)endDate.month > monthIndex || endDate.day >= dateDay)) return true;
        }
        return false;
    }
}
