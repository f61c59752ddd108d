/*
 * Drives the shared scene-navigation panel. It highlights the entry for the scene that is loaded,
 * wires the four navigation buttons to scene loads, and shows the debug buttons only for roles at
 * or above SUPPORTER. OnEnable publishes the component through Instance and listens for shown-base
 * changes; those changes toggle the buttons parent and refresh button visibility through
 * BaseButtonsVisibility. OnDisable undoes both. Start runs once, after the first OnEnable, so
 * click handlers are attached a single time. Scene loads go through OnLoadSceneClicked, which
 * checks DLC availability and shows a waiting overlay.
 */
using UnityEngine;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Base;

public class BaseNavigationPanel : MonoBehaviour
{
	#region Fields

	/// <summary>
	/// Scale factor for the current scene's entry. It is also passed to the alert shown when a
	/// scene is not yet downloaded.
	/// </summary>
	const float scale = 1.5f;

	[SerializeField]
	WaitingArrowWithBlackout _arenaWaiting;
	[SerializeField]
	WaitingArrowWithBlackout _baseWaiting;
	[SerializeField]
	WaitingArrowWithBlackout _hangarWaiting;
	[SerializeField]
	WaitingArrowWithBlackout _oortWaiting;

	[SerializeField]
	UIEventListener _oortCloudNavigationButton;
	[SerializeField]
	UIEventListener _arenaNavigationButton;
	[SerializeField]
	UIEventListener _baseNavigationButton;
	[SerializeField]
	UIEventListener _hangarNavigationButton;
	[SerializeField]
	UIEventListener _debugPanelNavigationButton;
	[SerializeField]
	UIEventListener _disableGameObjectPopupButton;

	[SerializeField]
	Rotation _enableOnArena;
	[SerializeField]
	Rotation _enableOnBase;
	[SerializeField]
	Rotation _enableOnHangar;
	[SerializeField]
	Rotation _enableOnOort;

	[SerializeField]
	GameObject _scaleOnArena;
	[SerializeField]
	GameObject _scaleOnBase;
	[SerializeField]
	GameObject _scaleOnHangar;
	[SerializeField]
	GameObject _scaleOnOort;

	[SerializeField]
	GameObject _hideOnArena;
	[SerializeField]
	GameObject _hideOnBase;
	[SerializeField]
	GameObject _hideOnHangar;
	[SerializeField]
	GameObject _hideOnOort;

	[SerializeField]
	GameObject _buttonsParent;

	public Camera _guiCamera;

	#endregion

	#region Properties

	/// <summary>
	/// Set on enable and cleared on disable, so it is null while the panel is inactive.
	/// </summary>
	public static BaseNavigationPanel Instance { get; private set; }

	#endregion

	#region Methods

	void OnEnable()
	{
		Instance = this;
		AstroLords.Player.BaseView2.OnCurrentIndexBaseChanged += OnShownBaseChanged;
		// Runs the handler once, a frame later. The this != null check uses Unity's
		// destroyed-object comparison, so a panel destroyed in between is skipped.
		MonoBehaviourInstance.ExecuteAtNextFrame(() => { if (this != null) OnShownBaseChanged(); });

		// Each group below ties one widget to one scene name. The Rotation runs only in its own
		// scene, the hide object is active everywhere except its own scene, and the scale object
		// is enlarged in its own scene. In "hangar", for example, _scaleOnHangar becomes 1.5 and
		// the other three 1.0, and _hideOnHangar is the only one hidden.
		if (_enableOnArena != null)
		{
			_enableOnArena.enabled = Scene.CurrentSceneName == "fight";
		}
		if (_enableOnBase != null)
		{
			_enableOnBase.enabled = Scene.CurrentSceneName == "base";
		}
		if (_enableOnHangar != null)
		{
			_enableOnHangar.enabled = Scene.CurrentSceneName == "hangar";
		}
		if (_enableOnOort != null)
		{
			_enableOnOort.enabled = Scene.CurrentSceneName == "oortCloud";
		}

		if (_hideOnArena != null)
		{
			_hideOnArena.SetActive(Scene.CurrentSceneName != "fight");
		}
		if (_hideOnBase != null)
		{
			_hideOnBase.SetActive(Scene.CurrentSceneName != "base");
		}
		if (_hideOnHangar != null)
		{
			_hideOnHangar.SetActive(Scene.CurrentSceneName != "hangar");
		}
		if (_hideOnOort != null)
		{
			_hideOnOort.SetActive(Scene.CurrentSceneName != "oortCloud");
		}

		if (_scaleOnArena != null)
		{
			_scaleOnArena.transform.localScale = Vector3.one * (Scene.CurrentSceneName == "fight" ? scale : 1.0f);
		}
		if (_scaleOnBase != null)
		{
			_scaleOnBase.transform.localScale = Vector3.one * (Scene.CurrentSceneName == "base" ? scale : 1.0f);
		}
		if (_scaleOnHangar != null)
		{
			_scaleOnHangar.transform.localScale = Vector3.one * (Scene.CurrentSceneName == "hangar" ? scale : 1.0f);
		}
		if (_scaleOnOort != null)
		{
			_scaleOnOort.transform.localScale = Vector3.one * (Scene.CurrentSceneName == "oortCloud" ? scale : 1.0f);
		}
	}

	private void OnDisable()
	{
		// Matches the subscription in OnEnable, so a disabled panel receives no base-change
		// callbacks.
		AstroLords.Player.BaseView2.OnCurrentIndexBaseChanged -= OnShownBaseChanged;
		Instance = null;
	}

	private void Start()
	{
		BaseButtonsVisibility.HandleNavigationButtons(_oortCloudNavigationButton, _arenaNavigationButton, _hangarNavigationButton, _baseNavigationButton);

		// Handlers are added in Start rather than OnEnable, so re-enabling the panel does not
		// attach them twice.
		_oortCloudNavigationButton.onClick += OortCloudNavigationButton_Click;
		_baseNavigationButton.onClick += BaseNavigationButton_Click;
		_hangarNavigationButton.onClick += HangarNavigationButton_Click;
		_arenaNavigationButton.onClick += ArenaNavigationButton_Click;

		if (_debugPanelNavigationButton != null)
		{
			// Compares enum order. Roles ranked at or above SUPPORTER get the handler; for all
			// others the button is hidden.
			if (AppGlobalVariables.ClientRole >= ClientRoleType.SUPPORTER)
			{
				_debugPanelNavigationButton.onClick += DebugPanelNavigationButton_Click;
			}
			else
			{
				_debugPanelNavigationButton.gameObject.SetActive(false);
			}
		}

		if (_disableGameObjectPopupButton != null)
		{
			if (AppGlobalVariables.ClientRole >= ClientRoleType.SUPPORTER)
			{
				_disableGameObjectPopupButton.onClick += delegate
				{
					PopUpController.Instance.showPopUp("Debug/DisableGameObjectPopup");
				};
			}
			else
			{
				_disableGameObjectPopupButton.gameObject.SetActive(false);
			}
		}


		// Disables the button that leads to the scene already open. A scene name not listed here
		// leaves every button active.
		switch (Scene.CurrentScene)
		{
		case "fight":
			DisableButton(_arenaNavigationButton.GetComponent<UIButton>());
			break;
		case "base":
			DisableButton(_baseNavigationButton.GetComponent<UIButton>());
			break;
		case "hangar":
			DisableButton(_hangarNavigationButton.GetComponent<UIButton>());
			break;
		case "oortCloud":
			DisableButton(_oortCloudNavigationButton.GetComponent<UIButton>());
			break;
		}
	}

	private void Update ()
	{

	}

	private void OortCloudNavigationButton_Click(GameObject sender)
	{
		OnLoadSceneClicked("oortCloud", _oortWaiting);
	}

	private void ArenaNavigationButton_Click(GameObject sender)
	{
		OnLoadSceneClicked("fight", _arenaWaiting);
	}

	private void DebugPanelNavigationButton_Click(GameObject sender)
	{
		Scene.LoadScene("debugPanel", false, false, null);
	}

	private void BaseNavigationButton_Click(GameObject sender)
	{
		// Only the player's own base is reached by a scene load. Another player's base is
		// requested through DiplomacyController, and the overlay stays up until the response
		// callback hides it.
		if (AstroLords.Player.BaseView2.ShownPlayer.Id == AstroLords.Player.PlayerModel.CurrPlayer.Id)
		{
			OnLoadSceneClicked("base", _baseWaiting);            
		}
		else
		{
			_baseWaiting.ShowWaiting();
			DiplomacyController.WatchPlayerBase(AstroLords.Player.BaseView2.ShownPlayer.Name, AstroLords.Player.BaseView2.ShownBaseId, OnWatchOtherPlayerBaseResponse);
		}
	}

	private void HangarNavigationButton_Click(GameObject sender)
	{
		OnLoadSceneClicked("hangar", _hangarWaiting);
	}

	private void OnWatchOtherPlayerBaseResponse()
	{
		_baseWaiting.Hide();
	}

	public static void OnLoadSceneClicked(string sceneName, WaitingArrowWithBlackout blackout)
	{
		// When the scene's DLC content is not available, nothing loads; a localized alert and a
		// log line are shown instead. The blackout may be null.
		bool isSceneLoadingAvailable = DLC.IsSceneLoadingAvailable(sceneName);
		if (isSceneLoadingAvailable)
		{
			if (blackout != null)
			{
				blackout.ShowWaiting();
			}
			Scene.LoadScene(sceneName, false, false, null);
		}
		else
		{
			AutoClosedAlert.Show(AstroLordsLocalization.getValue("GAME_SCENE_IS_STILL_LOADING"), scale);
			Debug.Log("scene cant be shown because of DLC incomplete downloading" + sceneName);
		}
	}

	private void DisableButton(UIButton btn)
	{
		if (btn == null)
			return;
		// With the collider off, the button no longer receives clicks. The white disabled colour
		// and the doubled frame scale mark it as the current scene. The doubling compounds if this
		// runs again on the same button.
		btn.disabledColor = Color.white;
		btn.collider.enabled = false;
		Transform frame = btn.transform.FindChild("frame");
		if (frame != null)
			frame.localScale *= 2;
	}

	void OnShownBaseChanged()
	{
		if (_buttonsParent != null)
		{
			// The buttons stay visible in every scene except base. There they appear only when the
			// shown base has FULL_CONTROLL access.
			_buttonsParent.SetActive(Scene.CurrentScene != "base" || AstroLords.Player.BaseView2.ShownBase.AccessLevel == AstroLords.Domain.Missions.Result.ObtainedAccessLevel.FULL_CONTROLL);
		}
		BaseButtonsVisibility.HandleNavigationButtons(_oortCloudNavigationButton, _arenaNavigationButton, _hangarNavigationButton, _baseNavigationButton);
	}

	#endregion
}
