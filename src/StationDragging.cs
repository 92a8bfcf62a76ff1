using System;
using UnityEngine;

// Slides the main camera along the station strip with a finger. On release the nearest
// station is selected and started; Tick moves the camera toward its target.
// A station's camera x is its own x plus the camera's offset from the station nearest to it at start.
[Serializable]
public class StationDragging : SubComponent
{
    public float interStationDistance = 10f;
    public float minScreenYForOutOfDraggingArea = 300f;
    public float startDragPixels = 20f;
    public float decreasedSensitivityStartDragPixels = 60f;
    public float followSpeed = 10f;
    [NonSerialized]
    public bool slideCanStartDragging = true;

    private Station[] _stations;
    private Transform _camera;
    private float _cameraOffsetX;
    private float _stripZ;
    private float _minX;
    private float _maxX;
    private float _targetX;
    private STTouch _touch;
    private bool _dragging;
    private bool _gliding;
    private float _touchStartX;
    private float _touchStartY;
    private float _startDragPixels;
    private float _grabX;

    public void SetDraggingLimitations(Station[] stations)
    {
        _stations = stations;
        _camera = Game.Instance.cameraManager.mainCamera.transform;
        _stripZ = stations[0].transform.position.z;
        if (stations.Length > 1)
        {
            interStationDistance = (stations[0].transform.position.x - stations[stations.Length - 1].transform.position.x) / (stations.Length - 1);
        }
        _cameraOffsetX = 0f;
        _cameraOffsetX = CameraX() - CameraXAt(NearestStation(CameraX()));
        _minX = CameraXAt(stations[stations.Length - 1]);
        _maxX = CameraXAt(stations[0]);
        _targetX = CameraX();
    }

    // Outside a slide (the debug start station) the camera jumps there; after a slide it glides.
    public void SetDraggingTargetFromStation(Station station)
    {
        _targetX = CameraXAt(station);
        if (!_dragging)
        {
            SetCameraX(_targetX);
        }
    }

    public bool InterestedInTouchRay(Ray ray)
    {
        RaycastHit hit;
        for (int i = 0; i < _stations.Length; i++)
        {
            if (_stations[i].collider != null && _stations[i].collider.Raycast(ray, out hit, 100f))
            {
                return true;
            }
        }
        return false;
    }

    public void OnTouchStart(STTouch touch, bool decreaseSensitivityToStartDrag)
    {
        _touch = touch;
        _dragging = false;
        _touchStartX = touch.Position.x;
        _touchStartY = touch.Position.y;
        _startDragPixels = decreaseSensitivityToStartDrag ? decreasedSensitivityStartDragPixels : startDragPixels;
        slideCanStartDragging = true;
    }

    public void OnTouchUpdate(STTouch touch)
    {
        if (touch != _touch)
        {
            return;
        }
        if (!_dragging)
        {
            // only a mainly sideways movement slides; a mainly upward one carries the tool out to the character
            float sideways = Mathf.Abs(touch.Position.x - _touchStartX);
            if (!slideCanStartDragging || sideways < _startDragPixels || sideways <= touch.Position.y - _touchStartY)
            {
                return;
            }
            _dragging = true;
            _grabX = touch.ScreenPositionAtZ(_stripZ).x;
        }
        // keep the strip point grabbed at the drag start under the finger
        _targetX = Mathf.Clamp(CameraX() + _grabX - touch.ScreenPositionAtZ(_stripZ).x, _minX, _maxX);
    }

    public void OnTouchEnd(STTouch touch)
    {
        if (touch != _touch)
        {
            return;
        }
        _touch = null;
        if (!_dragging)
        {
            return;
        }
        Station nearest = NearestStation(_targetX);
        StationManager stationManager = Game.Instance.stationManager;
        if (nearest != stationManager.station)
        {
            stationManager.Select(nearest.type);
            stationManager.OnStationStart();
        }
        _targetX = CameraXAt(nearest);
        _dragging = false;
        _gliding = true;
    }

    public bool IsDragging()
    {
        return _dragging;
    }

    // Camera offset from the selected station, in stations (+1: one station further along +x)
    public float GetRelativePosition()
    {
        return (CameraX() - CameraXAt(Game.Instance.stationManager.station)) / interStationDistance;
    }

    public override void Tick()
    {
        if (!_dragging && !_gliding)
        {
            return;
        }
        float x = Mathf.Lerp(CameraX(), _targetX, Mathf.Clamp01(followSpeed * Time.deltaTime));
        if (!_dragging && Mathf.Abs(x - _targetX) < 0.001f)
        {
            x = _targetX;
            _gliding = false;
        }
        SetCameraX(x);
    }

    private Station NearestStation(float cameraX)
    {
        Station nearest = _stations[0];
        for (int i = 1; i < _stations.Length; i++)
        {
            if (Mathf.Abs(CameraXAt(_stations[i]) - cameraX) < Mathf.Abs(CameraXAt(nearest) - cameraX))
            {
                nearest = _stations[i];
            }
        }
        return nearest;
    }

    private float CameraXAt(Station station)
    {
        return station.transform.position.x + _cameraOffsetX;
    }

    private float CameraX()
    {
        return _camera.position.x;
    }

    private void SetCameraX(float x)
    {
        Vector3 p = _camera.position;
        p.x = x;
        _camera.position = p;
    }
}
