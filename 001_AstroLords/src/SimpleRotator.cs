using UnityEngine;

/// <summary>
/// Spins every listed transform about its own forward axis by speed degrees per second.
/// </summary>
public class SimpleRotator : MonoBehaviour {
    public Transform[] rotators;
    public float speed = 1f;

    // Use this for initialization
    private void Start () {}

    // Update is called once per frame
    private void Update () {
        for (int i = 0; i < rotators.Length; i++) {
            rotators[i].transform.RotateAround(rotators[i].transform.position, rotators[i].transform.forward,
                Time.deltaTime*speed);
        }
    }
}
