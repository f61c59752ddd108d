/*
 * Each frame, moves the object locally by the mouse offset from the screen's top-right corner,
 * divided by 100.
 */
using UnityEngine;
using Assets.Scripts;

public class ParallaxCamera : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
		// Example: on a 1920x1080 screen with the mouse at (960, 540), the result is (-9.6, -5.4,
		// 0).
		transform.localPosition = new Vector3((AstroInput.mousePosition.x - Screen.width) / 100, (AstroInput.mousePosition.y - Screen.height) / 100, 0);
	}
}
