/*
 * Activates this object after a level load when the current scene matches the configured name.
 */
using UnityEngine;

public class EnableInScene : MonoBehaviour {
    [SerializeField] string EnableInThisScene;

    void OnLevelWasLoaded(int level) {
        if (Scene.CurrentScene.Equals(EnableInThisScene))
            gameObject.SetActive(true);
    }
}
