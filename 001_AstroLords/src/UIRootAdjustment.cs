using UnityEngine;

/// <summary>
/// Usage: Attach to UIRoot object, then set the ideal screen height.
/// Example: Screen 480x320, set height to 320.
/// Example: Screen 640x960, set height to 640.
/// </summary>

[RequireComponent(typeof(UIRoot))]
public class UIRootAdjustment : MonoBehaviour {
	private UIRoot mRoot;

	public int targetHeight = 720;
	
	void Awake() {
		mRoot = GetComponent<UIRoot>();
	}
	
	/// <summary>
	/// In landscape the height is fixed; in portrait it grows with the aspect, so 640x960 at 720
	/// gives 1080.
	/// </summary>
	void Update() {
		if (Screen.width > Screen.height) {
			mRoot.manualHeight = targetHeight;
		} else {
			mRoot.manualHeight = Mathf.RoundToInt(targetHeight * ((float)Screen.height / (float)Screen.width));
		}
	}
}
