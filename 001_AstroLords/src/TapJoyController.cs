/*
 * Persistent Tapjoy wrapper where the newest instance wins. Start connects once per process with
 * AppId and SecretKey, adding an option flag on iPhone; other platforms than Android and iPhone do
 * not connect. The plugin's events are subscribed only while the component is enabled. When any
 * Tapjoy view opens it records the player's deuterium, and when the offer wall closes it waits for
 * the next BaseModel.OnLoadBases to compare the counts and report a gain. ShowOffers reports odd
 * player names, sets the user id to the name and opens the offers.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.Base.Logic;
using AstroLords.Player;

public class TapJoyController : MonoBehaviour {
	/// <summary>
	/// Static, so a replacement instance made after a scene reload does not connect again.
	/// </summary>
	private static bool _isInitialized = false;
	public static TapJoyController Instance { get; private set; }

	public string AppId;
	public string SecretKey;

	public bool isTapJoyActive;
	private int prevDeuteriumAmount;
	
	private void Awake() {
		// The older instance's object is destroyed so only this one handles plugin events.
		if (Instance != null) {
			Destroy (Instance.gameObject);
			Instance = null;
		}
		
		Instance = this;
		
		DontDestroyOnLoad (gameObject);
	}
	// Use this for initialization
	void Start () {
		//init tapjoy
		Init ();
	}
	
	private void OnEnable()
	{
		TapjoyPlugin.connectCallSucceeded += HandleTapjoyConnectSuccess;
		TapjoyPlugin.connectCallFailed += HandleTapjoyConnectFailed;
		TapjoyPlugin.viewOpened += HandleViewOpened;
		TapjoyPlugin.viewClosed += HandleViewClosed;
		TapjoyPlugin.showOffersFailed += HandleShowOffersFailed;
	}
	
	private void OnDisable()
	{
		TapjoyPlugin.connectCallSucceeded -= HandleTapjoyConnectSuccess;
		TapjoyPlugin.connectCallFailed -= HandleTapjoyConnectFailed;
		TapjoyPlugin.viewOpened -= HandleViewOpened;
		TapjoyPlugin.viewClosed -= HandleViewClosed;
		TapjoyPlugin.showOffersFailed -= HandleShowOffersFailed;
	}
	
	private void Init()
	{
		if (_isInitialized) {
			return;
		}
		
		CallTapJoyInit ();
		_isInitialized = true;
	}
	
	private void CallTapJoyInit()
	{
		TapjoyPlugin.EnableLogging(true);
		
		if (Application.platform == RuntimePlatform.Android) {
			Debug.Log(AppId);
			TapjoyPlugin.RequestTapjoyConnect(AppId, SecretKey);
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer) {				
			// The option dictionary is passed only on iPhone; Android connects with id and secret
			// alone.
			Dictionary<string, string> flags = new Dictionary<string, string>();
			flags.Add("TJC_OPTION_COLLECT_MAC_ADDRESS", "1");
			
			TapjoyPlugin.RequestTapjoyConnect(AppId, SecretKey, flags);
		}
	}
	
	public void HandleTapjoyConnectSuccess()
	{
		Debug.Log ("C#: HandleTapjoyConnectSuccess");
	}
	
	public void HandleTapjoyConnectFailed()
	{
		// Connection failures and offer failures show the same alert key.
		PopUpController.Instance.showAlertWithMessageKey("TAPJOY_FAILED");
		Debug.Log ("C#: HandleTapjoyConnectFailed");
	}

	public void HandleShowOffersFailed()
	{
		PopUpController.Instance.showAlertWithMessageKey("TAPJOY_FAILED");
		Debug.Log ("C#: HandleShowOffersFailed");
	}

	public void HandleViewOpened(TapjoyViewType viewType)
	{
		Debug.Log ("C#: HandleViewOpened of view type " + viewType);
		
		// The baseline is taken whenever any view type opens and is read later in OnLoadBases.
		prevDeuteriumAmount = PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium);
		Debug.Log("prevDeuteriumAmount = " + prevDeuteriumAmount);
		isTapJoyActive = true;
	}
	
	public void HandleViewClosed(TapjoyViewType viewType)
	{
		Debug.Log ("C#: HandleViewClosed of view type " + viewType);
		
		if (viewType == TapjoyViewType.OFFERWALL) {
			// Removing before adding keeps repeated offer wall closes from stacking handlers, so
			// one base load reports once.
			BaseModel.OnLoadBases -= OnLoadBases;
			BaseModel.OnLoadBases += OnLoadBases;
		}
		isTapJoyActive = false;
	}
	
	private void OnLoadBases()
	{
		// One-shot handler: it detaches itself so later base loads do not report again.
		BaseModel.OnLoadBases -= OnLoadBases;
		int curDeuteriumAmount = PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium);
		// Example: 50 deuterium before and 80 after gives 30 in the alert; a zero or negative
		// difference shows nothing.
		int gainedDeuteriumAmount = curDeuteriumAmount - prevDeuteriumAmount;
		
		Debug.Log("TapJoyController::OnLoadBases - " + prevDeuteriumAmount + " -> " + curDeuteriumAmount);
		
		if (gainedDeuteriumAmount > 0) {
			GameController.ExecuteAfterConditionSatisfied(() => BaseModel.LoggedIn, () =>
			{
				PopUpController.Instance.showAlertWithMessageKey(string.Format("{0} {1} {2}", 
				                                                               AstroLordsLocalization.getValue("IAP_SUCCESS_3"), 
				                                                               gainedDeuteriumAmount, 
				                                                               AstroLordsLocalization.getValue("IAP_SUCCESS_4")));
			});
		}
	}
	
	// Public

	public void ShowOffers()
	{
		// A name shorter than 3 or longer than 12 characters is only reported; the offers still
		// open unless the player is null.
		if (PlayerModel.CurrPlayer == null || 
		    PlayerModel.CurrPlayer.Name.Length < 3 || PlayerModel.CurrPlayer.Name.Length > 12)
		{
			string name = string.Empty;
			if(PlayerModel.CurrPlayer == null) {
				name = "null";
			} else {
				name = PlayerModel.CurrPlayer.Name;
			}
			ProblemLoggerController.SendToDevelopers("tapjoy problem", "tapjoy problem bad name   " + name);
		}
		if (PlayerModel.CurrPlayer == null) {
			return;
		}
		// Tapjoy identifies the user by player name, so offer rewards follow that name.
		TapjoyPlugin.SetUserID(PlayerModel.CurrPlayer.Name);
		TapjoyPlugin.ShowOffers();
	}
}
