/*
 * Shows an average frame rate in a UI Text and refreshes it every half second. The static active
 * flag, also set by DebugMenuEnableButton, disables the object at Start when false or when no text
 * is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSCounter : MonoBehaviour
{
    public static bool active = true;

    public Text uiText;

    float _updateInterval = 0.5F;
    float _accumulatedFpsOverInterval;
    int _framesOverInterval;
    float _nextInterval;

    // Use this for initialization
    void Start()
    {
        if (!active || uiText == null)
        {
            gameObject.SetActive(false);
            return;
        }

        _nextInterval = _updateInterval;
    }

    // Update is called once per frame
    void Update()
    {
        _nextInterval -= Time.deltaTime;
        // Each frame adds timeScale/deltaTime, so timeScale 1 at 0.02 s per frame adds 50; the
        // shown value is the mean over the interval's frames with no decimals.
        _accumulatedFpsOverInterval += Time.timeScale / Time.deltaTime;
        ++_framesOverInterval;

        if (_nextInterval <= 0f)
        {
            uiText.text = (_accumulatedFpsOverInterval / _framesOverInterval).ToString("f0");
            _nextInterval = _updateInterval;
            _accumulatedFpsOverInterval = 0f;
            _framesOverInterval = 0;
        }
    }
}
