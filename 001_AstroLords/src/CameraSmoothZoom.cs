using UnityEngine;

/// <summary>
/// Orbit camera around target. Scrolling the wheel starts a zoom impulse forward or back that eases
/// out: _time or _btime counts down from zoom_flow, and each step is scaled by what remains.
/// Dragging with the right mouse button orbits with clamped pitch. After an idle period with no key
/// pressed, the camera slowly circles target about world up. distance is recomputed after every
/// zoom step and gates further zooming at distanceMin and distanceMax.
/// </summary>
public class CameraSmoothZoom : MonoBehaviour {
    public float zoom_flow = 3.0f;
    public float zoomspeed = 10.0f;

    public Transform target;
    public float yMinLimit = 30;
    public float yMaxLimit = 80;
    public float xSpeed = 120.0f;
    public float ySpeed = 120.0f;
    public float autoCameraRotationSpeed = 10.0f;
    private float _time;
    private float _btime;
    private float distance;
    private float Distance;
    public float distanceMin;
    public float distanceMax;
    private bool movingF, movingB, Forward, Backward;
    private float t, bt;
    public float delay = 50;

    private void Start () {
        // countdown keeps the inspector value of delay so the idle timer can be restored to it.
        countdown = delay;
        UpdateDist();
        movingF = false;
        movingB = false;
        _time = zoom_flow; // FORWARD
        _btime = zoom_flow; // BACK
        t = _time;
        bt = _btime;

        // Start needs target assigned. It aims the camera at target and seeds the orbit angles
        // from that orientation.
        Vector3 KSCDirectionVector = target.position - transform.position; // camera look on the planet
        rotation = Quaternion.LookRotation(KSCDirectionVector);
        transform.rotation = rotation;
        xRot = rotation.eulerAngles.x;
        yRot = rotation.eulerAngles.y;
    }

    private float getDistance {
        get { return Distance; }
    }

    private float xRot, yRot;
    private Vector3 relativePos;
    private bool CameraRotation;
    private Quaternion rotation;
    private float countdown, UpDstop;

    private void Update () {
        if (AstroInput.GetAxis("Mouse ScrollWheel") != 0 || Forward || Backward) {
            // Distance is only the z difference to target and is read only through getDistance.
            // The orbit and zoom limits use distance instead.
            Distance = target.transform.position.z - transform.position.z; // distance between commanders's center and and KSC's center
        }

        if (AstroInput.GetAxis("Mouse ScrollWheel") > 0) {
            movingB = false;
            movingF = true;
            // A new forward scroll zeroes _btime. Any backward motion then stops, since its step
            // is multiplied by _btime.
            _btime = 0;
            _time = t;
        }

        if (movingF && _time > 0) {
            // For example, with zoom_flow 3 and zoomspeed 10, _time drains in about 0.3 seconds.
            // Each frame moves deltaTime * 10 * _time, so the zoom slows to a stop.
            _time -= Time.deltaTime * zoomspeed;

            if (_time > 0) {
                Forward = true;
            }

            if (_time <= 0) {
                Forward = false;
                movingF = false;
                _time = t;
            }
        }
        // Zoom out
        if (AstroInput.GetAxis("Mouse ScrollWheel") < 0) // back
        {
            movingB = true;
            movingF = false;
            // Zeroing _time likewise freezes any forward motion that is still running.
            _time = 0;
            _btime = bt;
        }

        if (movingB && _btime > 0) // back
        {
            _btime -= Time.deltaTime * zoomspeed;
            if (!movingF & _btime > 0) {
                Backward = true;
            }

            if (_btime <= 0) {
                Backward = false;
                movingB = false;
                _btime = bt;
            }
        }

        if ((Forward && distance >= distanceMin)) {
            transform.position += transform.forward * Time.deltaTime * zoomspeed * _time;
            UpdateDist();
        }

        if ((Backward && distance <= distanceMax)) {
            transform.position -= transform.forward * Time.deltaTime * zoomspeed * _btime;
            UpdateDist();
        }

        if (AstroInput.anyKey) {
            delay = countdown;
            CameraRotation = false;
        } else {
            // The idle timer is decreased by fixedDeltaTime on every Update, not by the frame
            // time.
            delay -= Time.fixedDeltaTime;
        }

        if (delay <= 0.1f) {
            delay = 0;
            CameraRotation = true;
        }

        // Rotate around
        if (AstroInput.GetMouseButton(1)) // right mouse button
        {
            // Mouse motion is scaled by distance, so a farther camera orbits faster for the same
            // drag.
            xRot += (AstroInput.GetAxis("Mouse X") * xSpeed * distance * 0.02f);
            yRot -= (AstroInput.GetAxis("Mouse Y") * ySpeed * distance * 0.02f);

            yRot = ClampAngle(yRot, yMinLimit, yMaxLimit);
            rotation = Quaternion.Euler(yRot, xRot, 0);


            distance = Mathf.Clamp(distance - AstroInput.GetAxis("Mouse ScrollWheel"), distanceMin, distanceMax);
            delay = countdown;

            Vector3 negDistance = new Vector3(0.0f, 0.0f, -distance); // camera rotation
            Vector3 position = rotation * negDistance + target.position;

            transform.rotation = rotation;
            transform.position = position;
        }




        // Rotate around auto
        if (null != target && CameraRotation && !AstroInput.anyKey) {
            // Copies the resulting Euler angles back into xRot and yRot so a later drag continues
            // from the auto-rotated orientation.
            transform.RotateAround(target.position, Vector3.up, -autoCameraRotationSpeed * Time.fixedDeltaTime);
            var tp = transform.eulerAngles;
            xRot = tp.y;
            yRot = tp.x;
        }
    }

    /// <summary>
    /// Wraps the angle by at most one turn before clamping, so only values within one extra turn of
    /// the range are wrapped.
    /// </summary>
    public static float ClampAngle (float angle, float min, float max) {
        if (angle < -360) {
            angle += 360;
        }
        if (angle > 360) {
            angle -= 360;
        }
        return Mathf.Clamp(angle, min, max);
    }

    public void UpdateDist () {
        distance = Vector3.Distance(target.position, transform.position);
    }
}
