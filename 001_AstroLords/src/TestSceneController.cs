using UnityEngine;

public class TestSceneController : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Passes the "Menu" scene name to Loader instead of loading it directly.
    /// </summary>
    public void LoadMenu()
    {
        Loader.SetLoadLevel("Menu");
    }
}
