/*
 * Menu callback that asks Loader to load the "Test" level.
 */
using UnityEngine;

public class MenuController : MonoBehaviour
{
    public void OnLoadGame()
    {
        Loader.SetLoadLevelNoLoader("Test");
    }
}
