/*
 * Persistent singleton where the newest instance wins, kept across scene loads. While enabled it
 * listens for push subscription replies from NetworkCommandsProcessor and logs them. When a
 * registration token arrives it sends the token to the server with the device type and a
 * subscription to all notification types. Failures and incoming payloads are only logged.
 */
using UnityEngine;
using Assets.Scripts.AstroLords.Net;
using Astrolords.Datatypes;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Base.Logic;

public class PushNotificationsController : MonoBehaviour {	
	public static PushNotificationsController Instance { get; private set; }

	private void Awake() {
		if (Instance != null) {
			// Instance is overwritten just below, so it is not reset to null here.
			Destroy (Instance.gameObject);
		}

		Instance = this;
		
		DontDestroyOnLoad (gameObject);
	}

	// Use this for initialization
	void Start () {

	}

	private void OnEnable()
	{
		NetworkCommandsProcessor.Instance.OnPushSubscription += OnPushSubscription;
	}
	
	private void OnDisable()
	{
		NetworkCommandsProcessor.Instance.OnPushSubscription -= OnPushSubscription;
	}

	public void OnLoginComplete()
	{
		Debug.Log ("ON LOGIN COMPLETE !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!! ");
	}

	private void OnPushSubscription(CommandData data)
	{
		Debug.Log("OnPushSubscription " + data);
	}

	private void onRegisteredForPushNotifications(string token)
	{
		Debug.Log ("!!!!!!!!!!!!!!!!!!!!!!!!!OnRemoteRegistrationSucceeded: " + token);
		// Any platform other than iPhone is reported as Android.
		NetworkCommandsProcessor.Instance.SendPushSubscription (token, Application.platform == RuntimePlatform.IPhonePlayer ? DeviceType.IOS : DeviceType.ANDROID, new List<NotificationType>() { NotificationType.ALL }); 
	}

	private void onFailedToRegisteredForPushNotifications(string error)
	{
		Debug.Log(error);
	}

	private void onPushNotificationsReceived(string payload)
	{
		Debug.Log(payload);
	}

}
