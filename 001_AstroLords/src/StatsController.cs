/*
 * Keeps one object alive across scene loads, a newer instance destroying the earlier one, and adds
 * each frame's elapsed time to StatsModel's cumulative play time.
 */
using UnityEngine;
using Assets.Scripts.AstroLords.Controllers;

public class StatsController : MonoBehaviour {

  public static StatsController Instance { get; private set; }

  private void Awake() {
    if (Instance != null) {
      // Ensure it gets destroyed.
      Destroy(Instance.gameObject);
      Instance = null;
    }

    Instance = this;
    DontDestroyOnLoad (gameObject);
  }

  private void Update() {
    StatsModel.SecondsInGameCumulative += Time.deltaTime;
  }
}
