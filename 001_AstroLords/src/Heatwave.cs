using UnityEngine;

/// <summary>
/// Scales the object up until it passes maxscale, then, if Repeatable, shrinks it back from that
/// size.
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

    private void Start () {
        t = grow;
        delay = 0;
        GoDown = false;
        size = this.transform.localScale.x;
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

        // DownScale sets delay to 1000, so growing resumes only after t passes that value.
        if (t > delay) {
            GrowScale();
            GoDown = false;
        }
    }

    private void DownScale () {
        delay = 1000;
        transform.localScale = new Vector3(size - t, size - t, size - t);
    }

    private void GrowScale () {
        transform.localScale = new Vector3(size + t, size + t, size + t);
    }
}
