/*
 * Orbits a camera around _rotationCenter with inertia: drags add to an angular-velocity vector,
 * _inertiaMoment, whose direction is the rotation axis and whose length is the speed in degrees
 * per second, and each frame that vector decays exponentially and rotates the camera. Update runs
 * in a fixed order: apply and damp the inertia while holding the elevation between minAngle and
 * maxAngle, read input and zoom, look at the centre, then let autorotation and rotation toward a
 * target overwrite or steer the inertia for the next frame. Zoom is a separate one-dimensional
 * velocity, _scaleChangeSpeed, kept between minDist and maxDist. Mouse presses, drags and zooming
 * record the time, and autorotation starts once autorotationDelay seconds pass without them.
 */
using System;
using UnityEngine;
using Assets.Scripts.Configuration;

public class InertialCameraManager : MonoBehaviour
{
    // debug data
    static public float dragSensitivity;
    static public float swipeSensitivity;
    static public float pinchSensitivity;
    static public bool debugSettingsChanged;

    protected Transform _transform;

    [SerializeField]
    private Parameters _parameters;
    [SerializeField]
    private Transform _rotationCenter;
    [SerializeField]
    private bool _allowControlOverInterfaces;

    [SerializeField] private Camera _camera; // индивидуальная камера

    /// <summary>
    /// Axis of rotation by direction and speed in degrees per second by length, as passed to
    /// RotateAround in UpdateRotationInertia.
    /// </summary>
    private Vector3 _inertiaMoment;
    /// <summary>
    /// Previous-frame button state and mouse position, so a drag is measured only between two
    /// frames that are both pressed.
    /// </summary>
    private bool prevPressed;
    private Vector3 prevMousePosition;
    /// <summary>
    /// Pinch zoom input for the current frame; UpdateInput consumes it and resets it to zero.
    /// </summary>
    private float _pinch;
    /// <summary>
    /// Zoom velocity along the line to the centre in distance units per second; positive moves
    /// away.
    /// </summary>
    private float _scaleChangeSpeed;
    /// <summary>
    /// Distance reached by the latest UpdateScaling.
    /// </summary>
    public float dist;
    /// <summary>
    /// Time.time of the last input; autorotation waits autorotationDelay seconds after it.
    /// </summary>
    private float autorotationBreakTime;

    [SerializeField]
    private float introRotationSpeed;
    [SerializeField]
    private float introScaleSpeed;
    [SerializeField]
    private float introDistance;

    /// <summary>
    /// Cosines of the horizontal angle to the rotation target: above 0.99 (about 8.1 degrees) the
    /// push stops and drag brakes, and above 0.999 (about 2.6 degrees) the target counts as
    /// reached.
    /// </summary>
    [SerializeField]
    private float _rotateToObjectStopingCos = 0.99f;
    [SerializeField]
    private float _rotateToObjectStoppedCos = 0.999f;
    [SerializeField]
    private float _rotateToTargetSpeed = 1000;
    [SerializeField]
    private float _rotateToObjectDrag = 10;

    private Transform _rotationTarget;
    private bool _rotationTargetInverse;

    /// <summary>
    /// Width of the band outside minDist and maxDist where outward motion is only stopped; beyond
    /// it a restoring force is applied.
    /// </summary>
    [SerializeField]
    private float _distEps = 4;
    [SerializeField]
    private float _scaleByButtonsSensitivity = 1;

    static void SaveDebuggedSettings(float dragSensitivity, float swipeSensitivity, float pinchSensitivity)
    {
        InertialCameraManager.dragSensitivity = dragSensitivity;
        InertialCameraManager.swipeSensitivity = swipeSensitivity;
        InertialCameraManager.pinchSensitivity = pinchSensitivity;

        debugSettingsChanged = true;
    }


    /// <summary>
    /// Parameters is a class, so param refers to the current parameter object and these edits
    /// change it in place.
    /// </summary>
    void LoadDebuggedSettings()
    {
        debugSettingsChanged = false;

        Parameters param = CurrParameters;
        param.mouseDragSensitivity = dragSensitivity;
        param.swipeSensitivity = swipeSensitivity;
        param.pinchSensitivity = pinchSensitivity;
        CurrParameters = param;
    }

    protected virtual void Awake()
    {
        _transform = base.transform;
        if (_camera == null)
        {
            _camera = Camera.main; // по умолчанию
        }
        InitRotationInertia();
        InitAutorotation();
        InitScaling();
        InitInput();
    }

    /// <summary>
    /// Applies the shared settings when flagged, then writes the resulting values back to the
    /// statics and clears the flag that SaveDebuggedSettings raises.
    /// </summary>
    protected virtual void Start()
    {
        if (debugSettingsChanged)
        {
            LoadDebuggedSettings();
        }
        SaveDebuggedSettings(
            CurrParameters.mouseDragSensitivity,
            CurrParameters.swipeSensitivity,
            CurrParameters.pinchSensitivity);

        debugSettingsChanged = false;
    }

    /// <summary>
    /// The rotation applied here uses inertia set by the previous frame's input, autorotation and
    /// targeting; LookAt follows the move so the camera faces the centre in the same frame.
    /// </summary>
    protected virtual void Update()
    {
        UpdateRotationInertia();
        UpdateInput();
        UpdateLookAt();
        UpdateAutorotation();
        UpdateRotationToObject();
    }

    void OnDestroy()
    {
        DestroyInput();
    }

    // Интерфейсы
    public Transform RotationCenter
    {
        get
        {
            return _rotationCenter;
        }
        set
        {
            _rotationCenter = value;
        }
    }

    public Camera CurrCamera
    {
        get
        {
            return _camera;
        }
    }

    [Serializable]
    public class Parameters
    {
        public Vector2 screenShift;

        public float rotationDrag = 2;
        public float swipeSensitivity = 1;
        public float mouseDragSensitivity = 1;
        public float rotationSensitivity = 1;
        public float angleOutOfBoundariesForce = 10;
        public float minAngle = 15;
        public float maxAngle = 70;
        public float autorotationDelay = 5;
        public float autorotationSpeed = 1;
        public float pinchSensitivity = 1;

        public float scrollSensitivity = 1;
        public float scaleSensitivity = 1;
        public float scaleDrag = 1;
        public float minDist = 3;
        public float defaultDist = 20;
        public float maxDist = 50;
        public float distOutOfBoundariesForce = 5;
    }


    public virtual Parameters CurrParameters
    {
        get
        {
            return _parameters;
        }
        set
        {
            _parameters = value;
        }
    }

    void InitRotationInertia()
    {
    }

    /// <summary>
    /// Frame-rate independent decay: with drag 2, a 0.02 s frame multiplies by exp(-0.04) ≈ 0.961,
    /// and one second in total by exp(-2) ≈ 0.135.
    /// </summary>
    void UpdateDrag(float drag)
    {
        float mul = Mathf.Exp(-drag * Time.deltaTime);
        _inertiaMoment *= mul;
    }

    /// <summary>
    /// Elevation in degrees above the centre's horizontal plane; an offset of 10 up and 10 sideways
    /// gives atan2(10, 10) = 45.
    /// </summary>
    public float GetAngle()
    {
        Vector3 dirFromCenter = _transform.position - _rotationCenter.position;
        float angle = Mathf.Atan2(dirFromCenter.y, new Vector3(dirFromCenter.x, 0, dirFromCenter.z).magnitude) * Mathf.Rad2Deg;
        return angle;
    }

    void UpdateRotationInertia()
    {
        UpdateDrag(_parameters.rotationDrag);

        float angle = GetAngle();

        // Rotation about the camera's right axis changes elevation, so outside the limits the
        // right-axis component of the inertia is removed when its sign passes the test below;
        // within 5 degrees of the limit that only stops the motion, and further out a push of
        // angleOutOfBoundariesForce is added along Cross(up, forward), a horizontal axis. Example
        // with minAngle 15: at 12 degrees only the component is removed, and at 9 degrees (15 >
        // 14) the push is added too.
        if (_parameters.minAngle > angle || angle > _parameters.maxAngle)
        {
            Vector3 parallelToRight = Vector3.Project(_inertiaMoment, _transform.right);
            if (_parameters.minAngle > angle)
            {
                if (Vector3.Dot(_transform.right, parallelToRight) <= 0)
                    _inertiaMoment -= parallelToRight;
                if (_parameters.minAngle > angle + 5)
                {
                    Vector3 outOfBoundariesForce = Vector3.Cross(Vector3.up, _transform.forward).normalized * _parameters.angleOutOfBoundariesForce;
                    _inertiaMoment += outOfBoundariesForce;
                }
            }
            else if (Vector3.Dot(_transform.right, parallelToRight) >= -0.1f)
            {
                // Above maxAngle the component is also removed when slightly negative (a dot
                // product down to -0.1), and the push has the opposite sign.
                _inertiaMoment -= parallelToRight;

                if (angle > _parameters.maxAngle + 5)
                {
                    _inertiaMoment -= Vector3.Cross(Vector3.up, _transform.forward).normalized * _parameters.angleOutOfBoundariesForce;
                }
            }
        }

        // Rotates by the inertia's length times deltaTime degrees about its axis through the
        // centre; a zero vector leaves the camera in place.
        _transform.RotateAround(_rotationCenter.position, _inertiaMoment, _inertiaMoment.magnitude * Time.deltaTime);
    }

    void AddInertia(Vector3 additionalInertiaMoment)
    {
        _inertiaMoment += additionalInertiaMoment;
    }

    void InitInput()
    {
    }

    void DestroyInput()
    {
    }

    void UpdateInput()
    {
        if (AstroInput.GetMouseButton(0))
        {
            BreakAutorotation();
        }

        // Either button drags, but only the left one breaks autorotation here; OnDrag breaks it
        // for both once there is movement.
        bool pressed = AstroInput.GetMouseButton(0) || AstroInput.GetMouseButton(1);

        // Requiring the previous frame to be pressed too avoids a jump from a stale position on
        // the first pressed frame.
        if (prevPressed && pressed)
        {
            OnDrag(_parameters.mouseDragSensitivity * (AstroInput.mousePosition - prevMousePosition));
        }
        prevMousePosition = AstroInput.mousePosition;
        prevPressed = pressed;

        // The scroll value is negated before scaling, so a positive axis value reduces the
        // distance.
        float scrollAccelerationInput = -AstroInput.GetAxis("Mouse ScrollWheel") * _parameters.scrollSensitivity;
        _pinch *= _parameters.pinchSensitivity;

        float scaleChangeAcceleration = scrollAccelerationInput + _pinch;

        // Over UI the zoom input is dropped, but UpdateScaling still runs so existing zoom speed,
        // decay and boundary forces keep acting.
        if (IsCursorOverInterfaces() && !_allowControlOverInterfaces)
        {
            scaleChangeAcceleration = 0;
        }

        UpdateScaling(scaleChangeAcceleration);

        // Pinch input lasts for one frame only.
        _pinch = 0;
    }

    void OnDrag(Vector3 deltaInScreen)
    {
        if (IsCursorOverInterfaces() && !_allowControlOverInterfaces)
            return;

        if (Mathf.Abs(deltaInScreen.x) + Mathf.Abs(deltaInScreen.y) == 0)
            return;

        BreakAutorotation();

        // The screen delta, already scaled by mouseDragSensitivity, becomes a world direction, and
        // its cross product with the camera's offset gives an axis perpendicular to both, so the
        // orbit follows the drag. The added length is rotationSensitivity times the delta's
        // length: a (3, 4) delta with sensitivity 1 adds 5 degrees per second.
        Vector3 deltaInWorld = _camera.transform.TransformDirection(deltaInScreen);

        Vector3 addInetrtiaMoment = _parameters.rotationSensitivity * deltaInScreen.magnitude * Vector3.Cross(deltaInWorld, _camera.transform.position - _rotationCenter.position).normalized;
        AddInertia(addInetrtiaMoment);
    }

    void OnPinchMove(Vector2 fingerPos1, Vector2 fingerPos2, float delta)
    {
        _pinch = delta;
    }

    void UpdateLookAt()
    {
        _transform.LookAt(_rotationCenter, Vector3.up);
    }





    /// <summary>
    /// Moves the camera to defaultDist along its current direction; it divides by the current
    /// distance, so the camera must start away from the centre.
    /// </summary>
    void InitScaling()
    {
        Vector3 localPos = base.transform.position - _rotationCenter.position;
        float currDist = localPos.magnitude;

        base.transform.position = _rotationCenter.position + (localPos / currDist) * _parameters.defaultDist;
    }

    /// <summary>
    /// Acceleration is added to the speed, the speed is damped by exp(-scaleDrag·dt), and the
    /// distance then moves by the speed and is clamped in the direction of travel.
    /// </summary>
    void UpdateScaling(float scaleChangeAcceleration)
    {
        if (scaleChangeAcceleration != 0)
        {
            BreakAutorotation();
        }

        Vector3 localPos = base.transform.position - _rotationCenter.position;
        float currDist = localPos.magnitude;

        bool isInRange = true;
        // Outside the range, speed toward further out is cancelled, and beyond _distEps the
        // player's acceleration is replaced by a restoring force that skips scaleSensitivity.
        // Example with maxDist 50 and _distEps 4: at 52 only outward speed is cancelled, while at
        // 55 the acceleration becomes -distOutOfBoundariesForce.
        if (currDist < _parameters.minDist)
        {
            // слишком близко
            if (_scaleChangeSpeed < 0)
            {
                _scaleChangeSpeed = 0;
            }
            if (currDist + _distEps < _parameters.minDist)
            {
                // слишком близко. применим силу
                scaleChangeAcceleration = _parameters.distOutOfBoundariesForce;
                isInRange = false;
            }
        }
        else if (currDist > _parameters.maxDist)
        {
            // слишком далеко
            if (_scaleChangeSpeed > 0)
            {
                _scaleChangeSpeed = 0;
            }
            if (currDist > _parameters.maxDist + _distEps)
            {
                // слишком далеко. применим силу
                scaleChangeAcceleration = -_parameters.distOutOfBoundariesForce;
                isInRange = false;
            }
        }

        if (isInRange)
        {
            scaleChangeAcceleration *= _parameters.scaleSensitivity;
        }

        _scaleChangeSpeed += scaleChangeAcceleration * Time.deltaTime;
        _scaleChangeSpeed *= Mathf.Exp(-_parameters.scaleDrag * Time.deltaTime);

        float newDist = currDist + _scaleChangeSpeed * Time.deltaTime;
        // The clamp limits only the current direction of travel, so a camera already outside the
        // range is pulled back gradually rather than snapped.
        if (_scaleChangeSpeed > 0)
        {
            //при лимитах по расстоянию
            newDist = Mathf.Min(newDist, _parameters.maxDist);
        }
        if (_scaleChangeSpeed < 0)
        {
            //при лимитах по расстоянию
            newDist = Mathf.Max(newDist, _parameters.minDist);
        }

        // Keeps the direction from the centre and changes only its length.
        base.transform.position = _rotationCenter.position + (localPos / currDist) * newDist;
        dist = newDist;
    }

    void InitAutorotation()
    {
        BreakAutorotation();
    }

    void UpdateAutorotation()
    {
        // Once idle long enough, the inertia is overwritten every frame with a spin about world
        // up, which replaces any other rotation; unit-test runs never autorotate.
        if (Time.time - autorotationBreakTime > _parameters.autorotationDelay && !Assets.Scripts.AstroLords.Config.AppGlobalVariables.UnitTestsEnabled)
        {
            _inertiaMoment = Vector3.up * _parameters.autorotationSpeed;
        }
    }

    void BreakAutorotation()
    {
        autorotationBreakTime = Time.time;
    }

    public void StartIntroMove()
    {
        BreakAutorotation();
        _inertiaMoment = Vector3.up * introRotationSpeed;
        // Places the camera at introDistance along its current direction and sets both speeds
        // directly; afterwards drag and the distance rules act on them as usual.
        _transform.position = (_transform.position - _rotationCenter.position).normalized * introDistance + _rotationCenter.position;
        _scaleChangeSpeed = introScaleSpeed;
    }

    // static methods

    // для возможности скрыть idle баз
    public static bool IsCursorOverInterfaces()
    {
        return (GetColliderUnderCursor() != null);
    }

    /// <summary>
    /// With no touches the mouse position is tested, otherwise the first touch over UI is returned;
    /// while the debug panel is active nothing counts as over UI.
    /// </summary>
    public static Collider GetColliderUnderCursor()
    {
        if (DebugPanel.IsActive)
            return null;

        if (AstroInput.touchCount == 0)
        {
            return GetUICollider(AstroInput.mousePosition);
        }

        foreach (Touch touch in AstroInput.touches)
        {
            Collider touchInterfaceCollider = GetUICollider(touch.position);
            if (touchInterfaceCollider != null)
            {
                return touchInterfaceCollider;
            }
        }
        return null;
    }

    /// <summary>
    /// A popup closed during the current loop makes any position count as UI, so the click that
    /// closed it is not also taken by the scene.
    /// </summary>
    public static bool IsPosOverInterfaces(Vector3 pos)
    {
        // если только что закрыли попап
        if (PopUpController.PopupsClosedInCurrLoop)
            return true;

        return (GetUICollider(pos) != null);
    }

    /// <summary>
    /// Returns the collider hit by UICamera.Raycast at the given position, or null when it reports
    /// no hit.
    /// </summary>
    public static Collider GetUICollider(Vector3 pos)
    {
        RaycastHit hit = new RaycastHit();
        if (UICamera.Raycast(pos, out hit))
        {
            return hit.collider;
        }
        return null;
    }

    /// <summary>
    /// UpdateRotationToObject turns the camera toward the target over the following frames; with
    /// rotationTargetInverse it aims at the opposite side of the centre.
    /// </summary>
    public void RotateToObject(Transform target, bool rotationTargetInverse)
    {
        _rotationTarget = target;
        _rotationTargetInverse = rotationTargetInverse;
    }

    void UpdateRotationToObject()
    {
        if (_rotationTarget == null)
            return;

        // стороны
        Vector3 targetPos = _rotationTarget.position - _rotationCenter.position;
        if (_rotationTargetInverse)
            targetPos = -targetPos;

        Vector3 currPos = _transform.position - _rotationCenter.position;

        // по горизонтали (вид сбоку)
        targetPos.y = 0;
        currPos.y = 0;

        // With both offsets horizontal, the cross product points along world up and its sign gives
        // the turning direction; cos is the cosine of the horizontal angle between camera and
        // target.
        Vector3 cross = Vector3.Cross(currPos, targetPos);
        float crossMag = cross.magnitude;

        float cos = Vector3.Dot(targetPos, currPos) / Mathf.Sqrt(targetPos.sqrMagnitude * currPos.sqrMagnitude);

        // Near the target the push stops and the stronger drag brakes the turn; otherwise each
        // frame adds _rotateToTargetSpeed·deltaTime, e.g. 1000 × 0.02 = 20 degrees per second per
        // frame.
        if (cos > _rotateToObjectStopingCos)
        {
            UpdateDrag(_rotateToObjectDrag);
        }
        else
        {
            AddInertia(cross.normalized * _rotateToTargetSpeed * Time.deltaTime);
        }

        if (cos > _rotateToObjectStoppedCos)
        {
            // target transform reached - stop
            _rotationTarget = null;
            _inertiaMoment = Vector3.zero;
        }
    }

    /// <summary>
    /// Runs one extra UpdateScaling step with a fixed negative acceleration, moving closer, in
    /// addition to the per-frame update.
    /// </summary>
    public void OnZoomInPressed()
    {
        UpdateScaling(-_scaleByButtonsSensitivity); // знак смещен, неважно
    }

    public void OnZoomOutPressed()
    {
        UpdateScaling(_scaleByButtonsSensitivity); // знак смещен, неважно
    }


    /// <summary>
    /// Replaces both velocities at once; drag and the boundary rules act on them from the next
    /// update.
    /// </summary>
    public void SetSpeedRotation(float scaleChangeSpeed, Vector3 inertiaMoment)
    {
        this._scaleChangeSpeed = scaleChangeSpeed;
        this._inertiaMoment = inertiaMoment;
    }

}
