/*
 * Jitters the object every frame around the local position it had at Start. Each axis gets a fresh
 * random offset within plus or minus that axis's shakeIntensity.
 */
using UnityEngine;

public class RandomShake : MonoBehaviour {
    public Vector3 initPosition;
    public Vector3 shakeIntensity = new Vector3(0, 0, 0);

    // Use this for initialization
    void Start () {
        // initPosition is captured only once, so any other change to localPosition after Start is
        // overwritten on the next frame.
        initPosition = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () {
        transform.localPosition = new Vector3(initPosition.x + Random.Range(-1 * shakeIntensity.x, shakeIntensity.x),
                                                initPosition.y + UnityEngine.Random.Range(-1 * shakeIntensity.y, shakeIntensity.y),
                                                    initPosition.z + UnityEngine.Random.Range(-1 * shakeIntensity.z, shakeIntensity.z));
    }
}
