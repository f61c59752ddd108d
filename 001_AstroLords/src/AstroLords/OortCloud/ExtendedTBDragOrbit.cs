using System;
using UnityEngine;

/// <summary>
/// The orbit camera of the outer cloud. It turns around Target at Distance, looking from Yaw and
/// Pitch, and eases those three toward their ideal values every frame. Dragging with the mouse
/// turns it, the wheel and the zoom buttons move the ideal distance, and when nobody touches it for
/// AutoRotationDelay seconds it turns on its own at AutoRotationSpeed degrees a second.
/// </summary>
public class ExtendedTBDragOrbit : MonoBehaviour
{
    /// <summary>
    /// The distance the camera starts at; the cloud's own distances are counted from it.
    /// </summary>
    public float initialDistance = 10f;
    public float minDistance = 1f;
    public float maxDistance = 100f;
    public float minPitch = -80f;
    public float maxPitch = 80f;
    /// <summary>
    /// Degrees of turn for one unit of mouse movement.
    /// </summary>
    public float yawSensitivity = 1f;
    public float pitchSensitivity = 1f;
    /// <summary>
    /// Part of the ideal distance that one wheel step or zoom button press adds or takes away.
    /// </summary>
    public float zoomStep = 0.1f;
    /// <summary>
    /// How fast the current values follow the ideal ones (part of the gap closed per second).
    /// </summary>
    public float smoothing = 5f;

    private Transform _target;
    private Vector3 _pivot;
    private bool _pivotSet;

    private float _distance;
    private float _idealDistance;
    private float _yaw;
    private float _idealYaw;
    private float _pitch;
    private float _idealPitch;

    private float _lastInputTime;
    private int _eventsDisabling;

    public event Action OnDistanceReachedMax;
    public event Action OnDistanceReachedMin;
    /// <summary>
    /// Gets the change of the ideal distance: below zero when zooming in.
    /// </summary>
    public event Action<float> OnIdealDistanceChanged;

    /// <summary>
    /// True once the ideal values are set; InitIfNeeded then leaves them alone.
    /// </summary>
    public bool Inited { get; set; }

    public float AutoRotationDelay { get; set; }
    public float AutoRotationSpeed { get; set; }

    public Transform Target
    {
        get { return _target; }
        set
        {
            _target = value;
            if (!_pivotSet && _target != null)
            {
                CompleteSmoothTargetMove();
            }
        }
    }

    public float Distance
    {
        get { return _distance; }
        set { _distance = Mathf.Clamp(value, minDistance, maxDistance); }
    }

    public float IdealDistance
    {
        get { return _idealDistance; }
        set
        {
            float old = _idealDistance;
            _idealDistance = Mathf.Clamp(value, minDistance, maxDistance);
            if (_idealDistance != old && EventsEnabled && OnIdealDistanceChanged != null)
            {
                OnIdealDistanceChanged(_idealDistance - old);
            }
        }
    }

    public float Yaw
    {
        get { return _yaw; }
        set { _yaw = value; }
    }

    public float IdealYaw
    {
        get { return _idealYaw; }
        set { _idealYaw = value; }
    }

    public float Pitch
    {
        get { return _pitch; }
        set { _pitch = Mathf.Clamp(value, minPitch, maxPitch); }
    }

    public float IdealPitch
    {
        get { return _idealPitch; }
        set { _idealPitch = Mathf.Clamp(value, minPitch, maxPitch); }
    }

    private bool EventsEnabled
    {
        get { return _eventsDisabling == 0; }
    }

    /// <summary>
    /// Mutes the camera's events until the matching PopEventsDisabling; calls nest.
    /// </summary>
    public void PushEventsDisabling()
    {
        _eventsDisabling++;
    }

    public void PopEventsDisabling()
    {
        if (_eventsDisabling > 0)
        {
            _eventsDisabling--;
        }
    }

    /// <summary>
    /// Takes the angles the camera stands at and the initial distance as both current and ideal
    /// values, unless the ideal values were set already.
    /// </summary>
    public void InitIfNeeded()
    {
        if (Inited)
        {
            return;
        }

        Vector3 angles = transform.eulerAngles;
        _yaw = _idealYaw = angles.y;
        _pitch = _idealPitch = Mathf.Clamp(Mathf.DeltaAngle(0f, angles.x), minPitch, maxPitch);
        _distance = _idealDistance = Mathf.Clamp(initialDistance, minDistance, maxDistance);
        Inited = true;
    }

    /// <summary>
    /// Brings distance and pitch, current and ideal, back between their limits.
    /// </summary>
    public void ClampDistPitch()
    {
        _distance = Mathf.Clamp(_distance, minDistance, maxDistance);
        _idealDistance = Mathf.Clamp(_idealDistance, minDistance, maxDistance);
        _pitch = Mathf.Clamp(_pitch, minPitch, maxPitch);
        _idealPitch = Mathf.Clamp(_idealPitch, minPitch, maxPitch);
    }

    /// <summary>
    /// The point the camera turns around moves to the target at once instead of gliding there.
    /// </summary>
    public void CompleteSmoothTargetMove()
    {
        if (_target == null)
        {
            return;
        }
        _pivot = _target.position;
        _pivotSet = true;
    }

    /// <summary>
    /// Stops turning on its own; it starts again after AutoRotationDelay seconds without input.
    /// </summary>
    public void BreakAutoRotation()
    {
        _lastInputTime = Time.time;
    }

    public void OnZoomInPressed()
    {
        Zoom(-1f);
    }

    public void OnZoomOutPressed()
    {
        Zoom(1f);
    }

    /// <summary>
    /// Moves the ideal distance by zoomStep of itself per step; pushing past a limit raises
    /// OnDistanceReachedMax or OnDistanceReachedMin instead.
    /// </summary>
    private void Zoom(float steps)
    {
        BreakAutoRotation();
        if (steps > 0f && _idealDistance >= maxDistance)
        {
            if (EventsEnabled && OnDistanceReachedMax != null)
            {
                OnDistanceReachedMax();
            }
            return;
        }
        if (steps < 0f && _idealDistance <= minDistance)
        {
            if (EventsEnabled && OnDistanceReachedMin != null)
            {
                OnDistanceReachedMin();
            }
            return;
        }
        IdealDistance = _idealDistance * (1f + zoomStep * steps);
    }

    void Update()
    {
        if (Input.GetMouseButton(0))
        {
            float dx = Input.GetAxis("Mouse X");
            float dy = Input.GetAxis("Mouse Y");
            if (dx != 0f || dy != 0f)
            {
                IdealYaw = _idealYaw + dx * yawSensitivity;
                IdealPitch = _idealPitch - dy * pitchSensitivity;
                BreakAutoRotation();
            }
        }

        float wheel = Input.GetAxis("Mouse ScrollWheel");
        if (wheel != 0f)
        {
            Zoom(wheel > 0f ? -1f : 1f);
        }

        if (AutoRotationSpeed != 0f && Time.time - _lastInputTime >= AutoRotationDelay)
        {
            _idealYaw += AutoRotationSpeed * Time.deltaTime;
        }
    }

    void LateUpdate()
    {
        if (_target == null)
        {
            return;
        }

        float t = Mathf.Clamp01(smoothing * Time.deltaTime);
        _pivot = _pivotSet ? Vector3.Lerp(_pivot, _target.position, t) : _target.position;
        _pivotSet = true;
        _distance = Mathf.Lerp(_distance, _idealDistance, t);
        _yaw += Mathf.DeltaAngle(_yaw, _idealYaw) * t;
        _pitch = Mathf.Lerp(_pitch, _idealPitch, t);

        Quaternion rotation = Quaternion.Euler(_pitch, _yaw, 0f);
        transform.rotation = rotation;
        transform.position = _pivot - rotation * Vector3.forward * _distance;
    }
}
