// Stand-in for the FingerGestures toolbox's TBDragOrbit: a camera component that orbits a target.
// Dragging turns the ideal yaw and pitch (scaled by the sensitivities); each frame the current
// distance, yaw and pitch move toward the ideal ones and the camera is placed on its sphere around
// the target, looking at it. The client's ExtendedTBDragOrbit builds on it.
using UnityEngine;

public class TBDragOrbit : MonoBehaviour
{
    public Transform target;

    /// <summary>Distance taken when the component starts.</summary>
    public float initialDistance = 10f;
    public float minDistance = 1f;
    public float maxDistance = 30f;

    public float yawSensitivity = 80f;
    public float pitchSensitivity = 80f;

    public float minPitch = -20f;
    public float maxPitch = 80f;

    /// <summary>How fast the current values follow the ideal ones; 0 jumps at once.</summary>
    public float smoothing = 8f;

    private float _distance;
    private float _yaw;
    private float _pitch;
    private float _idealDistance;
    private float _idealYaw;
    private float _idealPitch;

    public Transform Target
    {
        get { return target; }
        set { target = value; }
    }

    public float Distance
    {
        get { return _distance; }
        set { _distance = value; }
    }

    public float Yaw
    {
        get { return _yaw; }
        set { _yaw = value; }
    }

    public float Pitch
    {
        get { return _pitch; }
        set { _pitch = value; }
    }

    /// <summary>Where the distance is heading, kept within [minDistance, maxDistance].</summary>
    public virtual float IdealDistance
    {
        get { return _idealDistance; }
        set { _idealDistance = Mathf.Clamp(value, minDistance, maxDistance); }
    }

    public float IdealYaw
    {
        get { return _idealYaw; }
        set { _idealYaw = value; }
    }

    /// <summary>Where the pitch is heading, kept within [minPitch, maxPitch].</summary>
    public float IdealPitch
    {
        get { return _idealPitch; }
        set { _idealPitch = Mathf.Clamp(value, minPitch, maxPitch); }
    }

    protected virtual void Start()
    {
        _distance = Mathf.Clamp(initialDistance, minDistance, maxDistance);
        _idealDistance = _distance;
        Vector3 angles = transform.eulerAngles;
        _yaw = _idealYaw = angles.y;
        _pitch = _idealPitch = angles.x;
    }

    protected virtual void OnEnable()
    {
        FingerGestures.OnDragMove += OnDragMove;
    }

    protected virtual void OnDisable()
    {
        FingerGestures.OnDragMove -= OnDragMove;
    }

    /// <summary>A drag turns the ideal angles; the screen delta is taken as a share of 1/100.</summary>
    protected virtual void OnDragMove(Vector2 fingerPos, Vector2 delta)
    {
        if (!enabled || target == null)
            return;
        IdealYaw += delta.x * yawSensitivity * 0.01f;
        IdealPitch -= delta.y * pitchSensitivity * 0.01f;
    }

    protected virtual void LateUpdate()
    {
        Apply();
    }

    /// <summary>Moves the current values toward the ideal ones and places the camera.</summary>
    protected virtual void Apply()
    {
        if (target == null)
            return;

        if (smoothing > 0f)
        {
            float t = Mathf.Clamp01(smoothing * Time.deltaTime);
            _distance = Mathf.Lerp(_distance, _idealDistance, t);
            _yaw = Mathf.LerpAngle(_yaw, _idealYaw, t);
            _pitch = Mathf.LerpAngle(_pitch, _idealPitch, t);
        }
        else
        {
            _distance = _idealDistance;
            _yaw = _idealYaw;
            _pitch = _idealPitch;
        }

        Quaternion rotation = Quaternion.Euler(_pitch, _yaw, 0f);
        transform.rotation = rotation;
        transform.position = target.position - rotation * Vector3.forward * _distance;
    }
}
