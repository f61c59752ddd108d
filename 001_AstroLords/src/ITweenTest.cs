using UnityEngine;

public class ITweenTest : MonoBehaviour {

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
        // Starts a new punch tween every frame.
        iTween.PunchRotation(this.gameObject, new Vector3(0, 30, 0), 5);
    }
}
