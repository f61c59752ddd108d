/*
 * Keeps one controller object alive across scene loads, a newer instance destroying the earlier
 * one, and declares a login-success event with two string arguments.
 */
using UnityEngine;
using System;
using Assets.Scripts.AstroLords.Managers;

public class TwitterController : MonoBehaviour {

  public static TwitterController Instance { get; private set; }
  public static event Action<string, string> LoginSuccessfulEvent;

  private void Awake(){
    if (Instance != null) {
      // Ensure it gets destroyed.
      Destroy (Instance.gameObject);
      Instance = null;
    }

    Instance = this;
    DontDestroyOnLoad (gameObject);
  }
}
