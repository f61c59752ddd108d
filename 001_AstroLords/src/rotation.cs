using UnityEngine;

public class Rotation : MonoBehaviour {
    public Vector3 rotVect = new Vector3(0, 1, 0);
    public bool IsLocal = true;
    public float speed = -3f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Degrees per second, so the spin does not depend on frame rate; the default -3 turns the
        // object slowly in reverse.
        transform.Rotate(rotVect, speed * Time.deltaTime, IsLocal ? Space.Self : Space.World);
	}
}
