/*
 * Persistent singleton where the newest instance wins: the previous instance's object is destroyed
 * and the new one survives scene loads.
 */
using UnityEngine;
using Assets.Scripts.Base.Logic;

public class PlayHavenController : MonoBehaviour
{
	public static PlayHavenController Instance { get; private set; }

	private void Awake()
	{
		if (Instance != null) {
			Destroy (Instance.gameObject);
			Instance = null;
		}

		Instance = this;

		DontDestroyOnLoad (gameObject);
	}
}
