using UnityEngine;

/// <summary>
/// Sets the playback speed of the named animation clip once at start.
/// </summary>
public class MystAsteroidAnimationSpeed : MonoBehaviour {
    public float speed;
    // Use this for initialization
    private void Start () {
        // The animation component must have a clip with this exact name.
        animation["_Clip_MystAsteroid"].speed = speed;
    }

    // Update is called once per frame
    private void Update () {
    }
}
