using UnityEngine;

/// <summary>
/// Scene loading for the test scenes (Menu, Test): through the loading screen, or at once.
/// </summary>
public static class Loader
{
	/// <summary>
	/// Loads the scene behind the loading screen, as the game's own scenes are loaded.
	/// </summary>
	public static void SetLoadLevel(string sceneName)
	{
		Scene.LoadScene(sceneName, false);
	}

	/// <summary>
	/// Loads the scene at once, with no loading screen.
	/// </summary>
	public static void SetLoadLevelNoLoader(string sceneName)
	{
		Application.LoadLevel(sceneName);
	}
}
