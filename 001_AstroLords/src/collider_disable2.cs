/*
 * While enabled, turns off each Collider that GetComponentsInChildren finds under the listed
 * panels (active objects only, by default) and shows back. Disabling turns those colliders on
 * again and hides back, including colliders that were already off.
 */
using UnityEngine;

public class collider_disable2 : MonoBehaviour {
	public GameObject back;
	public GameObject[] disabledPanels;

	private static bool visible;

	void OnEnable() {
		foreach(GameObject go in disabledPanels) {
			var cols = go.GetComponentsInChildren<Collider>();
			foreach(var collider in cols) {
				collider.enabled = false;
			}
		}
		back.SetActive(true);
	}

	void OnDisable() {
		foreach(GameObject go in disabledPanels) {
			var cols = go.GetComponentsInChildren<Collider>();
			foreach(var collider in cols) {
				collider.enabled = true;
			}
		}
		back.SetActive(false);
	}
}
