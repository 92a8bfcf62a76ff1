/*
 * Tracks which salon station is active and routes touches between that station's tools and the
 * station-dragging strip. Init sorts the stations and selects Cutting, and Setup registers
 * OnTouch. OnTouch then claims one starting touch, feeds it to dragging while it is held, and
 * releases it when it ends. Touches are ignored until EnterSalon and after ExitSalon. While a
 * claimed press is undecided, it is handed to the tool manager once it moves above the dragging
 * area without a drag starting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimplyTouchAPI;

/// <summary>
/// Handles Stations and Tools Switching
/// </summary>
[Serializable]
public class StationManager : SubComponent
{
    public Station[] stations;

    public StationDragging stationDragging;

    private bool _exitSalon;
    private bool _enteredSalon;

    public Station station { get; private set; }

    private STTouch _touch;

    private ToolManager _toolManager;
    private AccessoryManager _accessoryManager;

    /// <summary>
    /// True while a claimed press might still turn into a drag or be passed on to a tool.
    /// </summary>
    private bool _waitingToDecideIfPressOnStationIsDraggedToScreen = false;

    #region Setup

    public override void Init()
    {
        stationDragging = master.InitPublicSubComponent<StationDragging>(ref stationDragging);

        if (!Application.isPlaying)
            return;

        // Sorts by descending x, so index 0 is the right-most station and arrayIndex follows
        // screen order.
        Array.Sort(stations, (a, b) =>
        {
            if (a.transform.position.x > b.transform.position.x)
                return -1;

            return a.transform.position.x < b.transform.position.x ? 1 : 0;
        });        
        
        for (int i = 0; i < stations.Length; i++)
            stations[i].arrayIndex = i;

        // The station starts as Cutting without calling OnStationStart, and dragging limits are
        // built from the sorted order.
        station = StationTypeToStation(StationType.Cutting);

        stationDragging.SetDraggingLimitations(stations);

        _toolManager = Game.Instance.toolManager;
        _accessoryManager = Game.Instance.accessoryManager;
    }

    public void Select(StationType stationType)
    {
        // Only a started station of a different type is ended, so reselecting the current type
        // does not restart it.
        if (station != null && station.stationStarted && station.type != stationType)
            station.OnStationEnd();

        station = StationTypeToStation(stationType);
        stationDragging.SetDraggingTargetFromStation(station);
    }

    private Station StationTypeToStation(StationType stationType)
    {
        for (int i = 0; i < stations.Length; i++)
            if (stations[i].type == stationType)
                return stations[i];

        return null;
    }

    public override void Setup()
    {
        SimplyTouch.Instance.AddTouchDelegate(OnTouch, STTouchPriority.station);
    }

    public void SelectStationWithDeltaIndex(int deltaIndex)
    {
        // The index is clamped to the array bounds, so stepping from index 0 by -1 stays on
        // station 0.
        Select(stations[Mathf.Clamp(station.arrayIndex + deltaIndex, 0, stations.Length - 1)].type);
    }
    
    public void DisableStationDragging()
    {
        stationDragging.slideCanStartDragging = false;
    }

    #endregion

    #region Salon

    public void ExitSalon()
    {
        _exitSalon = true;
        // Clears the tool before ending the station, and the flag stops OnTouch from handling any
        // further touches.
        _toolManager.SelectTool(ToolType.None);
        OnStationEnd();
    }

    public void EnterSalon()
    {
        _enteredSalon = true;
        OnStationStart();
    }

    #endregion

    #region Satelites

    public void StartWaitToPassTouchToTool()
    {
        _waitingToDecideIfPressOnStationIsDraggedToScreen = true;
    }

    private void UpdateWaitToPassTouchToTool(STTouch touch)
    {
        if (!stationDragging.IsDragging())
        {
            // Once the finger rises above the dragging area without a drag, the touch goes to the
            // tool manager and is no longer tracked here.
            if (touch.Position.y > stationDragging.minScreenYForOutOfDraggingArea)
            {
                _toolManager.PassTouchFromStation(touch);
                StopWaitToPassTouchToTool();
            }
        }
        else
        {
            // A drag has begun, so the touch stays with dragging and the hand-off check stops.
            _waitingToDecideIfPressOnStationIsDraggedToScreen = false;
        }
    }

    private void StopWaitToPassTouchToTool()
    {
        // Clearing _touch means the release branch of OnTouch never runs for a touch handed to a
        // tool.
        _touch = null;
        _waitingToDecideIfPressOnStationIsDraggedToScreen = false;
    }

    private void StationDraggingTookedTouch()
    {
        _waitingToDecideIfPressOnStationIsDraggedToScreen = false;
    }

    #endregion

    #region Touch

    void OnTouch(List<STTouch> touches)
    {
        if (_exitSalon || !_enteredSalon)
            return;

        if (_touch == null)
        //look at all new touches
        {
            if (!_accessoryManager.IsDraggingAccessory())
            {
                for (int i = 0; i < touches.Count; i++)
                {
                    STTouch touch = touches[i];
                    if (!touch.Used && touch.State == STTouchState.Start)
                    {
                        Ray ray = touch.ToRay();

                        bool decreaseSensitivityToStartDrag = false;

                        // A touch can be claimed by the station's tool hit and by the dragging
                        // strip at once; both paths mark it used.
                        if (station.SelectToolFromTouchRay(ray, touch, out decreaseSensitivityToStartDrag))
                        {
                            _touch = touch;
                            _touch.Used = true;
                        }

                        if (stationDragging.InterestedInTouchRay(ray))
                        {
                            // Only touches that hit the dragging strip start station dragging.
                            OnTouchStart(touch, decreaseSensitivityToStartDrag);
                            _touch = touch;
                            _touch.Used = true;
                        }

                        if (_touch != null)
                        {
                            if (_touch.Used)
                            {
                                StartWaitToPassTouchToTool();
                            }
                            else
                            {
                                StopWaitToPassTouchToTool();
                            }
                            // Stops after the first claimed touch, so at most one touch is tracked
                            // at a time.
                            break;
                        }
                    }
                }
            }
        }
        else if (_touch.State == STTouchState.Hold)
        {
            // A held touch keeps updating dragging every frame while the hand-off check runs
            // alongside.
            OnTouchUpdate(_touch);
  
            if (_waitingToDecideIfPressOnStationIsDraggedToScreen)
                UpdateWaitToPassTouchToTool(_touch);
        }
        else
        {
            // Any state other than Start or Hold ends the tracked touch, releases the tool under
            // it and finishes dragging.
            Ray ray = _touch.ToRay();
            station.ReleaseToolFromTouchRay(ray, _touch);

            OnTouchEnd(_touch);
            _touch = null;
        }
    }

    void OnTouchStart(STTouch touch, bool decreaseSensitivityToStartDrag)
    {
        stationDragging.OnTouchStart(touch, decreaseSensitivityToStartDrag);
    }

    void OnTouchUpdate(STTouch touch)
    {
        stationDragging.OnTouchUpdate(touch);
    }

    void OnTouchEnd(STTouch touch)
    {
        stationDragging.OnTouchEnd(touch);
    }

    #endregion

    #region Builtins

    public void OnStationStart()
    {
        if (_enteredSalon)
            station.OnStationStart();
    }

    public void OnStationUpdate()
    {
        if (_enteredSalon)
            station.OnStationUpdate();
    }

    /// <summary>
    /// Unlike start and update, ending is not gated on _enteredSalon, so ExitSalon can end the
    /// station.
    /// </summary>
    public void OnStationEnd()
    {
        station.OnStationEnd();
    }

    #endregion

    #region Methods
    
    /// <summary>
    /// The inspector edits this as a bit mask over StationType values.
    /// </summary>
    [EnumMask(typeof(StationType))]
    public int stationsInKidsTest;

  
    #endregion
}
