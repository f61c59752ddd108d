using System.Collections;
using UnityEngine;

/// <summary>
/// Moves the object along an iTween path by a fraction that grows percentsPerSecond per second,
/// facing a point 0.01 further along. Past 0.8 it speeds up slightly, and past 0.85 it speeds up
/// more and runs Flash. Flash hides the flash object, resets the fraction to the start after one
/// second, pauses ten seconds, then resumes the motion and shows the flash again.
/// </summary>
public class CometFlight : MonoBehaviour {
    public Transform[] path;
    public GameObject flash;

    public Color mycolor;

    public float percentsPerSecond = .07f;

    public bool moving = true;
    private Transform[] _CurPath;
    private float currentPathPercent;

    private void Start () {
        SetPath();
        currentPathPercent = 0;
    }

    private void Update () {
        if (moving) {
            currentPathPercent += percentsPerSecond*Time.deltaTime;

            iTween.PutOnPath(gameObject, _CurPath, currentPathPercent);
            iTween.LookUpdate(gameObject, iTween.PointOnPath(path, currentPathPercent + 0.01f), 1);
        }
        if (currentPathPercent > 0.8) {
            percentsPerSecond = 0.08f;
        }
        if (currentPathPercent > 0.85) {
            percentsPerSecond = 0.18f;
            StartCoroutine(Flash());
        }
    }

    private void OnDrawGizmos () {
        iTween.DrawPath(path, mycolor);
    }

    private void SetPath () {
        _CurPath = path;
    }

    private IEnumerator Flash () {
        flash.SetActive(false);
        yield return new WaitForSeconds(1.0f);
        currentPathPercent = 0;
        moving = false;
        yield return new WaitForSeconds(10f);
        moving = true;
        flash.SetActive(true);
    }
}
