/*
 * Turns a touchable collider into a switch that shows or hides the debug tools: ParameterTweaker,
 * the FPS counter and the vertex graph. Setup registers a touch handler at tool priority and, on a
 * first load, switches everything off. OnTouch flips a static flag when a press hits the collider,
 * then holds that touch until it is released.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugMenuEnableButton : MasterBehaviour
{

    STTouch _touch;
    Collider _touchCollider;
    /// <summary>
    /// Static so the on/off state carries over scene loads that do not count as first loads.
    /// </summary>
    static bool active = false;

    FPSCounter _fpsCounter;
    VertGraphUpdater _vertGraph;

    public override void Setup()
    {
        _touchCollider = GetComponent<Collider>();
        SimplyTouch.Instance.AddTouchDelegate(OnTouch, STTouchPriority.tool);

        // Counts as a first load when no level was loaded before, or when the previous level index
        // is not above the current one.
        bool firstLoad = SharedGameState.previousLoadedLevel == -1 || SharedGameState.previousLoadedLevel <= Application.loadedLevel;

        if (firstLoad)
        {
            active = false;
            ParameterTweaker.enabled = false;
        }

        // FPS Counter:

        _fpsCounter = FindObjectOfType<FPSCounter>();

        if (firstLoad && _fpsCounter != null)
        {
            _fpsCounter.gameObject.SetActive(false);
            FPSCounter.active = false;
        }

        // Vertex Graph:

        _vertGraph = FindObjectOfType<VertGraphUpdater>();

        if (firstLoad && _vertGraph != null)
        {
            _vertGraph.gameObject.SetActive(false);
            VertGraphUpdater.active = false;
        }
    }

    void OnTouch(List<STTouch> touches)
    {
        // While a touch is held, new presses are ignored, so one press toggles only once; the held
        // touch stays marked Used until its Release state arrives.
        if (_touch == null)
        {
            STTouch t = SimplyTouch.FilterTouch(STTouchState.Press);
            if (t != null)
            {
                Ray ray = t.ToRay(MainMenuManager.Instance.guiManager.guiCamera);
                RaycastHit hit;
                if (_touchCollider.Raycast(ray, out hit, 100f))
                {
                    active = !active;

                    ParameterTweaker.enabled = active;

                    if (_fpsCounter != null)
                    {
                        FPSCounter.active = active;
                        _fpsCounter.gameObject.SetActive(active);
                    }

                    if (_vertGraph != null)
                    {
                        VertGraphUpdater.active = active;
                        _vertGraph.gameObject.SetActive(active);
                        _vertGraph.enabled = active;
                    }

                    _touch = t;
                    _touch.Used = true;
                }
            }
        }
        else
        {
            if (_touch.State == STTouchState.Release)
            {
                _touch.Used = false;
                _touch = null;
            }
        }
    }

}
