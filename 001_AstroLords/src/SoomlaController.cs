using UnityEngine;

public class SoomlaController : MonoBehaviour {
    /// <summary>
    /// Keeps one instance: the first Awake claims Instance, and any later copy destroys its own
    /// GameObject.
    /// </summary>
    public static SoomlaController Instance { get; private set; }

    private void Awake () {
        if (Instance != null) {
            Destroy(gameObject);
        } else {
            Instance = this;
        }
    }

    public static void OnLogin () {
    }
}
