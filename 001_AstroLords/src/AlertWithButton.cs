/*
 * Error popup with two modes: a reconnect mode that polls the network state every frame and closes
 * itself once the connection is back, and a report mode that sends an error to
 * ProblemLoggerController as soon as it is set up. HideControls resets the controls of both modes
 * before either Init method turns on its own. The static Shown flag follows the component's enable
 * state, so other code can check whether the popup is up.
 */
using UnityEngine;
using Assets.Scripts.Client;
using Assets.Scripts.Base.Logic;
using AstroLords;
using AstroLords.Client;
using AstroLords.Observers;
using AstroLords.Base;
using Random = System.Random;

/// <summary>
/// Окно с текстом, описывающим ошибку, и кнопками
/// </summary>
public class AlertWithButton : StringAlertPopup
{
	[SerializeField]
	GameObject _reconnectParent;
	
	[SerializeField]
	GameObject _autoReconnectingParent;
	
	[SerializeField]
	GameObject _manualReconnectingParent;
	
	[SerializeField]
	UISlider _autoReconnectProgress;
	
	[SerializeField]
	WaitingArrowWithBlackout _connectingWaiting;
	
	/// <summary>
	/// True only in reconnect mode; UpdateReconnect does nothing otherwise.
	/// </summary>
	bool _isReconnect;
	/// <summary>
	/// Set by OnReconnectPressed; Update then closes the popup once NetworkClient reports a
	/// connection.
	/// </summary>
	bool _connectPressed;

	[SerializeField]
	GameObject _sendToDevelopersButton;
	[SerializeField]
	WaitingArrowWithBlackout _sendToDevelopersWaiting;
	[SerializeField]
	GameObject _closeButton;

	string _alertToDevelopers;
	string _messageToDevelopers;


	public static bool Shown { get; private set; }

	void HideControls()
	{
		_sendToDevelopersButton.SetActive(false);
		_reconnectParent.SetActive(false);
		_connectPressed = false;
		_closeButton.SetActive(false);

		if(_connectingWaiting != null)
		{
			_connectingWaiting.Hide();
		}
		
		if(_sendToDevelopersWaiting != null)
		{
			_sendToDevelopersWaiting.Hide();
		}
	}
	
	public void InitReconnect(string message)
	{
		_isReconnect = true;
		HideControls();
		_reconnectParent.SetActive(true);

		UpdateReconnect();
	}

	void UpdateReconnect()
	{
		if(!_isReconnect)
		{
			return;
		}

		if(ALNetwork.IsTCPConnected)
		{
			Debug.Log("Closing reconnect window, connection established");
			PopUpController.Instance.closePopup();
			return;
		}

		// While the network layer restores the connection on its own, the progress view is shown;
		// otherwise the manual reconnect view is shown and any battle in progress is exited.
		bool automatic = ALNetwork.IsRestoringConnection;
		_autoReconnectingParent.SetActive(automatic);
		_manualReconnectingParent.SetActive(!automatic);

		_autoReconnectProgress.sliderValue = ALNetwork.RestoreConnectionProgress;

		if(!automatic && BattleClient.BattleEntered)
		{
			BattleClient.ExitBattle();
		}
	}
	
	public void OnReconnectPressed()
	{
		if(_connectingWaiting != null)
		{
			_connectingWaiting.ShowWaiting();
		}
		
		LoginController.Reset();
		ALNetwork.AnticipateNetworkRestored();
		// After resetting the login state and logging out, the popup does not close here but waits
		// in Update for the connection.
		BaseModel.LogOut(false, true, true);
		
		_connectPressed = true;
	}
	
	void Update()
	{
		if(_connectPressed
			&& NetworkClient.Instance.IsConnected
		)
		{
			PopUpController.Instance.closePopup();
		}
		
		UpdateReconnect();
	}

	public void InitReportToDevelopers(string alert, string messageToDevelopers)
	{
		_isReconnect = false;
		
		// The label shows the localized text, while the raw key is kept for the report.
		_alertLabel.text = AstroLordsLocalization.getValue(alert);
		_alertToDevelopers = alert;
		_messageToDevelopers = messageToDevelopers;
		
		HideControls();
		_sendToDevelopersButton.SetActive(false);
		_closeButton.SetActive(true);

		// The report is sent at once, without waiting for a button press.
		OnSendToDevelopersPressed();
	}

	public void OnSendToDevelopersPressed()
	{
		ProblemLoggerController.SendToDevelopers(_alertToDevelopers, _messageToDevelopers, OnMailSent);
	}

	void OnMailSent(
		Astrolords.Datatypes.CommandData responseData,
		Astrolords.Datatypes.CommandData requestData)
	{
	}


	public void OnClosePressed()
	{
		Close();
	}

	void Close()
	{
		PopUpController.Instance.closePopup();
	}

	void OnEnable()
	{
		Shown = true;
	}

	void OnDisable()
	{
		Shown = false;
	}

}
