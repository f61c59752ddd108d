using UnityEngine;

/// <summary>
/// Pulses the object's uniform scale. It grows by growspeed per second from its starting size. Once
/// x passes maxscale with Repeatable set, it shrinks back at the same rate to the starting size and
/// then grows again. t is the change since the last turning point, and size is the scale at that
/// point.
/// </summary>
public class Heatwave : MonoBehaviour {
    public float growspeed = 10.0f;
    public float maxscale = 10.0f;
    public float delay;
    private float grow;
    private float t;
    public bool Repeatable = true;
    private float size;
    private bool GoDown;
    private float baseSize;

    private void Start () {
        t = grow;
        // Start overwrites any inspector value of delay, and t starts at zero because grow is
        // still zero.
        delay = 0;
        GoDown = false;
        size = this.transform.localScale.x;
        baseSize = size;
    }

    private void Update () {
        if (transform.localScale.x > maxscale) {
            if (Repeatable) {
                GoDown = true;
            }
            t = 0f;
            size = transform.localScale.x;
        }
        grow = Time.deltaTime * growspeed;
        t += grow;

        if (GoDown) {
            DownScale();
        }

        // DownScale sets delay to the growth since start, so growing resumes once the object is back at its starting size.
        if (t > delay) {
            if (GoDown) {
                size = transform.localScale.x;
                t = 0f;
                delay = 0f;
            }
            GrowScale();
            GoDown = false;
        }
    }

    private void DownScale () {
        // delay is the distance back down to the starting size. For example, with base 1 and a
        // turn at 10.2, delay is 9.2 and the scale is size minus t until t passes 9.2.
        delay = size - baseSize;
        transform.localScale = new Vector3(size - t, size - t, size - t);
    }

    private void GrowScale () {
        transform.localScale = new Vector3(size + t, size + t, size + t);
    }
}
