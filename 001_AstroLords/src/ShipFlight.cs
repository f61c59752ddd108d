/*
 * Moves the object along an iTween path using a progress fraction that grows with time, and turns
 * it to face a point just ahead. Speed rises past 0.8 and again past 0.85 of the path. Past 0.85,
 * Flash plays a particle effect, resets progress, halts for ten seconds and then resumes. A
 * one-time camera punch fires when the ship nears the main camera, and Flash rearms it.
 */
using UnityEngine;
using System.Collections;
public class ShipFlight : MonoBehaviour {
    public Transform[] path;
    private Transform[] _CurPath;
    public GameObject[] blowtorches;
    public GameObject flash;

    /// <summary>
    /// Fraction of the path covered per second. Update raises it to 0.08 and then 0.18, and Flash
    /// resets progress but not this value, so passes after the first run at 0.18 throughout.
    /// </summary>
    public float percentsPerSecond = 0.07f;

    /// <summary>
    /// Progress along the path, where 0 is the first node and 1 is the last.
    /// </summary>
    private float currentPathPercent;

    private bool _flashing;

    private bool _punching;

    public bool moving = true;

    private Camera _currentCamera;

    public Color mycolor;

    void Start () {
        _currentCamera = GameObject.Find("Main Camera").camera;

        if (_currentCamera == null) {
            Debug.LogError("Cannot find main camera in scene.");
        }

        SetPath();

        currentPathPercent = 0f ;

        // The if check skips null or destroyed entries in blowtorches.
        foreach (GameObject go in blowtorches) {
            if (go) {
                go.gameObject.SetActive(true);
            }
        }
    }

    // Update is called once per frame
	void Update () {
        if (moving ) {
            // At 0.07 per second, reaching 0.8 takes about 11.4 s, and going from 0.8 to 0.85 at
            // 0.08 takes about 0.6 s. During Flash's one-second wait at 0.18, progress reaches
            // about 1.03.
            currentPathPercent += percentsPerSecond * Time.deltaTime;
            iTween.PutOnPath(gameObject, _CurPath, currentPathPercent);
            // Position uses _CurPath and the look target uses path; SetPath makes them the same
            // array. The point 0.01 further along keeps the ship facing its direction of travel.
            iTween.LookUpdate(gameObject, iTween.PointOnPath(path, currentPathPercent + 0.01f), 1f);
        }

        // Starts a camera punch once a pass, when the ship first comes within 5 units.
        if (!_punching && Vector3.Distance(transform.position, _currentCamera.transform.position) < 5) {
            _punching = true;
            iTween.PunchPosition(_currentCamera.gameObject, iTween.Hash("time", 2, "amount", new Vector3(3f, 3f, 3f)));
        }

        if (currentPathPercent > 0.8) {
            percentsPerSecond = 0.08f;
        }

        // Past 85% a single Flash coroutine starts; it resets progress one
        // second later.
        if (currentPathPercent > 0.85) {
            percentsPerSecond = 0.18f;
            if (!_flashing) {
                _flashing = true;
                StartCoroutine(Flash());
            }
        }
	}

    // Disabling stops the Flash coroutine, so the next enable may start a new one.
    void OnDisable() {
        _flashing = false;
    }

    void OnDrawGizmos() {
        iTween.DrawPath(path, mycolor);
    }

    void SetPath() {
        _CurPath = path;
    }

    private IEnumerator Flash() {
        flash.SetActive(true);
        flash.GetComponent<ParticleSystem>().Play();
        yield return new WaitForSeconds(1f);
        // Progress is set to 0 before _flashing is cleared, so the 0.85 check stays false and no
        // second Flash starts during the pause.
        currentPathPercent = 0f;
        _flashing = false;
        // Clearing _punching lets the camera punch fire again when the next pass comes near.
        _punching = false;
        // While moving is false, PutOnPath is not called, so the ship stays where the pass ended
        // for the ten seconds.
        moving = false;
        yield return new WaitForSeconds(10f);
        moving = true;
        StopCoroutine("Flash");
    }
}
