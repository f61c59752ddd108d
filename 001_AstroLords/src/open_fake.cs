/*
 * Grows a popup's uniform scale in steps of 0.03 until its x scale reaches 1.
 */
using UnityEngine;
using System.Collections;

public class open_fake : MonoBehaviour {

	const float step = 0.03f;
	const float delay = 0.001f;

	[SerializeField]
	private GameObject popup;

	void OnClick () {
	}

	/// <summary>
	/// Each step waits 0.001 s, which in practice resumes on the next frame. Starting from 0, the
	/// loop takes 34 steps and ends near 1.02, slightly past 1; a popup already at 1 or larger is
	/// left unchanged.
	/// </summary>
	public static IEnumerator Show(GameObject pop_up){
		while (pop_up.transform.localScale.x < 1.0f) {		
			pop_up.transform.localScale += new Vector3(step, step, step);
			yield return new WaitForSeconds(delay);		
		}
	}
 
	private IEnumerator SwagShow() {
		while (popup.transform.localScale.x < 1.0f) {
			popup.transform.localScale += new Vector3(step, step, step);
			popup.transform.Rotate (new Vector3(0.0f,0.0f,5.0f));
			yield return new WaitForSeconds(delay);
		}
		popup.transform.rotation = new Quaternion (0, 0, 0, 0);
	}
	
}
