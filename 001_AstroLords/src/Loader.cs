using UnityEngine;

/// <summary>
/// Loads a level through the loader scene: SetLoadLevel opens the loader scene, whose Loader then
/// opens the level asked for. SetLoadLevelNoLoader opens the level at once.
/// </summary>
public class Loader : MonoBehaviour
{
    private const string LoaderSceneName = "Loader";

    private static string _levelToLoad;

    public static void SetLoadLevel(string levelName)
    {
        _levelToLoad = levelName;
        Application.LoadLevel(LoaderSceneName);
    }

    public static void SetLoadLevelNoLoader(string levelName)
    {
        _levelToLoad = null;
        Application.LoadLevel(levelName);
    }

    private void Start()
    {
        if (_levelToLoad == null)
            return;
        string levelName = _levelToLoad;
        _levelToLoad = null;
        Application.LoadLevel(levelName);
    }
}
