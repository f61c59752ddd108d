/*
 * Single persistent VK login bridge that forwards the access token to one caller-supplied callback
 * after authentication.
 */
using UnityEngine;
using System.Collections.Generic;
using com.playGenesis.VkUnityPlugin;
using System;

public class VKController : MonoBehaviour {
    public static VKController Instance { get; private set; }
    private VkApi vkapi;
    public Downloader d;
    public VkSettings sets;
    public List<VKUser> friends = new List<VKUser>();

    private Action<string> OnLoginSuccessful;

    /// <summary>
    /// Keeps the first instance across scene loads; any later copy destroys its whole game object.
    /// </summary>
    void Awake() {
        if (Instance != null) {
            DestroyImmediate(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start() {
    }

    /// <summary>
    /// Subscribes once per call, and the stored callback is replaced each time.
    /// </summary>
    public void Loggin(Action<string> onLoginSuccessful) {
        VkApi.VkApiInstance.LoggedIn += OnAuthSuccess;
        OnLoginSuccessful = onLoginSuccessful;
    }

    /// <summary>
    /// Only sets the settings flags that request forced re-authorization and revocation; nothing is
    /// signed out here.
    /// </summary>
    public void LogOut() {
        sets.forceOAtuh = true;
        sets.revoke = true;
    }

    void OnAuthSuccess() {
        // Unsubscribes first, so each Loggin call fires the callback at most once.
        VkApi.VkApiInstance.LoggedIn -= OnAuthSuccess;
        if (OnLoginSuccessful != null) {
            OnLoginSuccessful(VkApi.currentToken.access_token);
        }
    }
}
