using UnityEngine;
using AstroLords.Configs;

public class AppStoreController : MonoBehaviour
{
	public string iTunesAppId = "YOUR_ITUNES_APP_ID";			   // fill this in with your app id!

	public static AppStoreController Instance
	{
		get; private set;
	}
	
	/// <summary>
	/// The first instance stays and later duplicates destroy themselves.
	/// </summary>
	void Awake() {
		if (Instance != null) {
			Destroy (gameObject);
		} else {
			Instance = this;
		}
	}
}
