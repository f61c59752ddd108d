/*
 * Keeps a single GameCenterController alive across scene loads: each newly awakened instance
 * destroys the previous instance's game object and registers itself.
 */
using UnityEngine;
using Assets.Scripts.AstroLords.Managers;

public class GameCenterController : MonoBehaviour {
    public static GameCenterController Instance { get; private set; }

    void Awake() {
        if (Instance != null)
        {
            Destroy(Instance.gameObject);
            Instance = null;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }
}
