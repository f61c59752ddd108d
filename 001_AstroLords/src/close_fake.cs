/*
 * Hide is a coroutine that shrinks the popup by 0.05 on every axis every 0.01 s while its x scale
 * is above 0.8. It then deactivates the popup and resets its scale. OnClick is empty.
 */
using UnityEngine;
using System.Collections;

public class close_fake : MonoBehaviour {
	
 	[SerializeField]
	private GameObject popup;

	private const float step = 0.05f;
	private const float delay = 0.01f;


	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnClick() {
	}

	private IEnumerator Hide() {
		// Only x is checked, so the popup's starting x scale sets the number of steps; from 1 it
		// takes about four.
		while (popup.transform.localScale.x > 0.8f) {
			popup.transform.localScale -= new Vector3(step, step, step);
			yield return new WaitForSeconds(delay);
		}

		popup.SetActive(false);
		// Scale is restored to one after deactivation, so the next activation starts at full size.
		popup.transform.localScale = Vector3.one;
	}
}
