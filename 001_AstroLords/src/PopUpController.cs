/*
 * Keeps a singleton stack of open UI popups and drives their opening, closing, layering and
 * animation. showPopUp looks a name up first among popups already registered with the
 * ExistingPopUpController and then among prefabs from the PrefabPopUpController, registers prefab
 * instances, and pushes the popup onto _popUpStack; closePopup and closeAllPopups pop that stack
 * and raise the close callbacks. After every change PutStackInCoordinates spaces popups on z and
 * hides covered ones in mobile UI, and HandleBackCover moves the shared back cover behind the top
 * popup. Static flags record whether closing is disabled and whether popups closed in this or the
 * previous frame; they are shifted once per Update.
 */
using AstroLords.Services.External;
using Assets.Scripts.AstroLords;
using Assets.Scripts.AstroLords.Config;
using System;
using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Client;
using Assets.Scripts.Facade;
using Assets.Scripts.UI.Mobile;
using UnityEngine;
using Object = UnityEngine.Object;

public class PopUpController : BaseBehaviour
{
    /// <summary>
    /// Resource folders for the two UI layouts; UIPath picks the one for the current mode and
    /// UIPathAlt the other.
    /// </summary>
    public const string MobileUIPath = "UI/Mobile/";
    public const string DesktopUIPath = "UI/Desktop/";
    /// <summary>
    /// Z layout: the popup at stack index i sits at FIRST_POPUP_POSITION - i *
    /// DISTANCE_BETWEEN_POPUPS, so indexes 0, 1 and 2 get z -800, -950 and -1100.
    /// </summary>
    public const float FIRST_POPUP_POSITION = -800f;
    public const float DISTANCE_BETWEEN_POPUPS = 150f;
    public static readonly Vector3 BACK_SCALE = Vector3.one;
    /// <summary>
    /// Static, so DisablePopupClosing turns closePopup and closeAllPopups into no-ops for every
    /// caller until EnablePopupClosing is called.
    /// </summary>
    private static bool _popupClosingDisabled;
    private static PopUpController _instance;
    [SerializeField]
    private GameObject[] _registeredPopUps;
    /// <summary>
    /// Tweener list used only by the OpenPopUp and ClosePopUp messages in onAnimatePopUp, kept
    /// apart from _popUpStack.
    /// </summary>
    private List<UITweener> _popUps;
    public Action<GameObject> onShowPopUp;
    public Action<GameObject> onClosePopUp;
    public Action onPopupClosed;
    public Action<string> onCloseScene;
    //EXTERNALESS: return current popup and its number in stack
    public Action<GameObject, int> onClosePopUpInStack;
    [SerializeField]
    private GameObject _backCoverForPopUp;
    [SerializeField]
    private GameObject _closeForPopUp;
    [SerializeField]
    private List<GameObject> _popUpStack;
    private ExistingPopUpController _existingPopUp;
    private PrefabPopUpController _prefabPopUp;

    private bool scenePopupOpened = false;

    /// <summary>
    /// Must be true before showPopUp works; otherwise it logs an error and returns null.
    /// </summary>
    public bool PopupsInitedNotBetweenScene = false;
    public Action onAboutToOpenPopup;
    /// <summary>
    /// True while showPopUp runs, so ClearExistingPopupsIfLowMemory does not unload popups in the
    /// middle of an open.
    /// </summary>
    private bool _showPopUpInProgress;
    /// <summary>
    /// Popup currently playing its open animation; it is held at local y 2000 until
    /// OnOpenAnimationComplete puts it back at 0.
    /// </summary>
    private GameObject _popup;
    private GameObject _openParticles;
    private GameObject _closeParticles;
    /// <summary>
    /// Per-frame close flags: Update copies the current flag into the previous one and clears the
    /// current one, so PopupsClosedInCurrLoop stays true from when a close is recorded until the
    /// second Update after it.
    /// </summary>
    private static bool _popupsClosedInCurrLoop;
    private static bool _popupsClosedInPrevLoop;

    public static string UIPath
    {
        get { return AppGlobalVariables.MobileUI ? MobileUIPath : DesktopUIPath; }
    }

    public static string UIPathAlt
    {
        get { return AppGlobalVariables.MobileUI ? DesktopUIPath : MobileUIPath; }
    }

    public static void DisablePopupClosing()
    {
        _popupClosingDisabled = true;
    }

    public static void EnablePopupClosing()
    {
        _popupClosingDisabled = false;
    }

    public static PopUpController Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Creates the singleton once and keeps it across scene loads; later calls do nothing.
    /// </summary>
    public static void CreateInstance()
    {
        if (_instance == null)
        {
            _instance = AppFacade.getMonoSingleton<PopUpController>();
            DontDestroyOnLoad(_instance);
        }
    }

    /// <summary>
    /// Init runs on every instance. A controller created while another one is the singleton only
    /// hands its inspector popups to that singleton, registered under its own GameObject name, and
    /// returns without building stacks or sub-controllers.
    /// </summary>
    private void Awake()
    {
        Init();

        if (null != _instance && (this) != _instance)
        {
            if (_registeredPopUps != null)
            {
                Instance.RegisterExistPopUps(_registeredPopUps, gameObject);
            }

            return;
        }

        NGUITools.SetLayer(gameObject, NGUIUtils.NGUI_LAYER);
        _popUps = new List<UITweener>();
        _popUpStack = new List<GameObject>();

        // The sub-controllers must exist before any show or close call, because every one of those
        // goes through _existingPopUp.
        this.InitControllers();

        this.InitBackCover();

        // Every close notification also sends OnPopupClosed to the closed popup, through the
        // handler below.
        onClosePopUp += OnClosePopup;
    }

    private void OnClosePopup(GameObject popup)
    {
        if (popup != null)
        {
            // DontRequireReceiver keeps popups without an OnPopupClosed method from logging an
            // error.
            popup.SendMessage("OnPopupClosed", SendMessageOptions.DontRequireReceiver);
        }
    }

    public override void Dealloc()
    {
    }

    public int CountOpenedPopUps
    {
        get { return _popUpStack.Count; }
    }

    public GameObject showPopUpWithData(string name, params object[] args)
    {
        return showPopUp(name, true, args);
    }

    /// <summary>
    /// Opens without passing data to the popup's observer; showPopUpWithData passes args[0] as
    /// observer data.
    /// </summary>
    public GameObject showPopUp(string name)
    {
        return showPopUp(name, false);
    }

    public void closePopup()
    {
        if (_popupClosingDisabled)
        {
            return;
        }

        // Destroyed popups compare equal to null in Unity, so such entries on top are dropped
        // first; the loop stops once the list is empty so it never indexes -1.
        if (_popUpStack.Count > 0)
        {
            while(_popUpStack[_popUpStack.Count - 1] == null)
            {
                _popUpStack.RemoveAt(_popUpStack.Count - 1);

                if (_popUpStack.Count == 0)
                {
                    break;
                }
            }

            // Callbacks see the popup while it is still on the stack, then ExistingPopUpController
            // closes it by name, and only then is it removed.
            if (_popUpStack.Count > 0 && _popUpStack[_popUpStack.Count - 1] != null)
            {
                if (onClosePopUp != null)
                {
                    onClosePopUp(_popUpStack[_popUpStack.Count - 1]);
                }
                if (onClosePopUpInStack != null)
                {
                    onClosePopUpInStack(_popUpStack[_popUpStack.Count - 1], _popUpStack.Count - 1);
                }
                _existingPopUp.ClosePopUp(_popUpStack[_popUpStack.Count - 1].name);

                _popUpStack.RemoveAt(_popUpStack.Count - 1);
            }
        }
        
        // These run even when nothing was popped, so relayout, the closed-this-frame flag and
        // onPopupClosed fire on every call while closing is enabled.
        PutStackInCoordinates();
        OnPopupsClosed();
        if (onPopupClosed != null)
        {
            onPopupClosed();
        }
    }

    public GameObject GetPreviousPopup(GameObject popup)
    {
        return _existingPopUp.GetPreviousPopup(popup);
    }

    public void registerPopUps(GameObject[] registeredPopUps)
    {
        RegisterExistPopUps(registeredPopUps, GetLastActiveUIRoot());
    }

    public void registerPopUp(GameObject registeredPopUp, string popUpName = null)
    {
        // Registration and lookup go by GameObject name, so the object is renamed to the given
        // name; with a null or empty name it keeps its own.
        popUpName = string.IsNullOrEmpty(popUpName) ? registeredPopUp.name : popUpName;
        registeredPopUp.name = popUpName;
        // Popups registered this way are grouped under the name of the last active UIRoot.
        RegisterExistPopUps(new[] { registeredPopUp }, GetLastActiveUIRoot());
    }

    private void RegisterExistPopUps(GameObject[] registeredPopUps, GameObject gameObject)
    {
        // Registers the popups under the given object's name; UnRegisterExistPopUps removes the
        // whole group by that same name.
        _existingPopUp.RegisterPopUp(registeredPopUps, gameObject.name);
    }

    public void UnRegisterExistPopUps(GameObject gameObject)
    {
        _existingPopUp.UnRegisterPopUp(gameObject.name);
    }

    /// <summary>
    /// Re-lays out the stack and announces go to onShowPopUp as a shown popup.
    /// </summary>
    internal void LastLoadingSceneLoaded(GameObject go)
    {
        PutStackInCoordinates();
        if (onShowPopUp != null)
        {
            onShowPopUp(go);
        }
    }

    private GameObject showPopUp(string name, bool isApplyData, params object[] args)
    {
        // Reset on every return path below, so the low-memory cleanup is not blocked.
        _showPopUpInProgress = true;
        // This call and onAboutToOpenPopup come before the init check, so they run even when the
        // popup then fails to open.
        _existingPopUp.CloseAllPopupsIfPopupIsInStack(name);

        if (onAboutToOpenPopup != null)
        {
            onAboutToOpenPopup();
        }

        if (!PopupsInitedNotBetweenScene)
        {
            _showPopUpInProgress = false;
            Debug.LogError("Popup controller is not inited - failed to show popup, use GameController.Instance.WaitForPopupsInitedAndCall tocall your method");
            return null;
        }

        WaitingTimerPopup.HideAll();
        GameObject instancedPopUp = null;

        // Registered popups are tried before prefabs; a name known to neither gives null and an
        // error log.
        if (_existingPopUp.IsPopUpExistByName(name))
        {
            instancedPopUp = _existingPopUp.OpenPopUp(name, _popUpStack, null, args);
            tryToApplyObserverData(instancedPopUp, isApplyData, args);

            PutStackInCoordinates();
            if (onShowPopUp != null)
            {
                onShowPopUp(instancedPopUp);
            }
            _showPopUpInProgress = false;
            return instancedPopUp;
        }

        // A prefab instance is registered under this controller's GameObject name and then opened
        // through ExistingPopUpController like any registered popup; the instance from the prefab
        // controller is what gets returned.
        if (_prefabPopUp.IsPopUpExistByName(name))
        {
            instancedPopUp = _prefabPopUp.GetPopUpByName(name);
            GameObject root = gameObject;
            Instance.RegisterExistPopUps(new[] { instancedPopUp }, root);
            _existingPopUp.OpenPopUp(name, _popUpStack, null, args);
            tryToApplyObserverData(instancedPopUp, isApplyData, args);

            PutStackInCoordinates();
            if (onShowPopUp != null)
            {
                onShowPopUp(instancedPopUp);
            }
            _showPopUpInProgress = false;
            return instancedPopUp;
        }

        _showPopUpInProgress = false;
        Debug.LogError("Not exist popUp with name " + name);
        return null;
    }

    /// <summary>
    /// Only args[0] reaches the observer, and with no args it gets null. For example
    /// showPopUpWithData("General/AlertWithButton", message) calls DataChanged(Key, message) on the
    /// popup's BaseObserverBehaviour; popups without one are left alone.
    /// </summary>
    private void tryToApplyObserverData(GameObject gameObject, bool isAplyData, params object[] args)
    {
        if (!isAplyData)
        {
            return;
        }

        BaseObserverBehaviour observerData = gameObject.GetComponent<BaseObserverBehaviour>();
        if (null == observerData)
        {
            return;
        }

        object shouldData = args == null || args.Length == 0 ? null : args[0];
        observerData.DataChanged(observerData.Key, shouldData);
    }

	private void InitControllers()
	{
        _existingPopUp = gameObject.AddComponent<ExistingPopUpController>();

        _prefabPopUp = gameObject.AddComponent<PrefabPopUpController>();
    }

    /// <summary>
    /// Unloads both controllers' popups, forgets the stack and destroys the lazily made animation
    /// objects, which PlayAnimationForPopup creates again on next use.
    /// </summary>
    public void ResetScene()
    {
        _prefabPopUp.UnloadPopUps();
        _existingPopUp.UnloadPopUps();
        this._popUpStack.Clear();
        ResetAnimation();
    }

    /// <summary>
    /// Cleans up only when no show is running, memory is reported low and no popup is open.
    /// </summary>
    public void ClearExistingPopupsIfLowMemory()
    {
        if (_showPopUpInProgress)
        {
            return;
        }

        if (!QualityResourcesController.LowOnMemory)
        {
            return;
        }

        if (_popUpStack.Count > 0)
        {
            return;
        }

        ResetScene();
        // Object.Destroy completes at the end of the frame, so asset unloading and garbage
        // collection wait half a second for the destroyed animation objects to be gone.
        MonoBehaviourInstance.ExecuteAfterDelay(
            delay: 0.5f,
            action: () =>
                    {
                        Resources.UnloadUnusedAssets();
                        GC.Collect();
                    });
    }

    private void HandleBackCover()
    {
        // The cover can sit under another UIRoot after MoveBackToLastRoot and be destroyed with
        // that root, so it is made again when missing.
        if (_backCoverForPopUp == null)
        {
            InitBackCover();
        }

        // With no popups it goes back under this controller, which survives scene loads, and is
        // hidden.
        if (this._popUpStack.Count == 0)
        {
            if (_backCoverForPopUp != null && _backCoverForPopUp.transform != null &&
                Instance != null && Instance.gameObject != null)
            {
                _backCoverForPopUp.transform.parent = Instance.gameObject.transform;
                _backCoverForPopUp.SetActive(false);
            }

            return;
        }

        // The cover shows unless the top popup is a BasicMobilePopup with BackVisible off; the top
        // entry is used whether or not it is active.
        var basicMobilePopup = getLastActivePopUp().GetComponent<BasicMobilePopup>();
        var backVisible = basicMobilePopup == null || basicMobilePopup.BackVisible;

        this._backCoverForPopUp.SetActive(backVisible);
        this._backCoverForPopUp.GetComponent<UIPanel>().enabled = true;

        // Puts the cover under the top popup's UIRoot so it sits in the same hierarchy as that
        // popup.
        MoveBackToLastRoot();

        this._backCoverForPopUp.transform.localScale = BACK_SCALE;
        Vector3 positionOfBack = this._backCoverForPopUp.transform.localPosition;
        // Placed 30 units behind the top popup, between it and the next one down: with the top at
        // -950 above a popup at -800, the cover gets z -920.
        float z = this._popUpStack[this._popUpStack.Count - 1].transform.localPosition.z + 30;
        positionOfBack.x = 0;
        positionOfBack.y = 0;
        positionOfBack.z = z;
        this._backCoverForPopUp.transform.localPosition = positionOfBack;

        if (_backCoverForPopUp != null)
        {
            var uiSprite = _backCoverForPopUp.GetComponentInChildren<UISprite>();

            if (uiSprite != null)
            {
                // Setting alpha twice through the NGUI setter with offsetting values makes the
                // widget register a change and refresh, without a lasting change in alpha.
                uiSprite.alpha += 0.001f;
                uiSprite.alpha -= 0.001f;
            }
        }
    }

    private void MoveBackToLastRoot()
    {
        if (_backCoverForPopUp == null)
        {
            return;
        }

        // Needs a non-empty stack and a UIRoot above the top popup; HandleBackCover only calls
        // this after its empty check.
        var uiRoot = NGUITools.FindInParents<UIRoot>(_popUpStack[_popUpStack.Count - 1]);
        _backCoverForPopUp.transform.parent = uiRoot.transform;
    }

    /// <summary>
    /// Plays a 0.2 second overlay at the popup's bounds: on close the overlay's y scale shrinks
    /// from 1 to 0, and on open it grows from 0.1 to 1 while the popup waits at local y 2000. The
    /// overlay and particle effects are created lazily under the first UIRoot found and kept until
    /// ResetAnimation.
    /// </summary>
    public void PlayAnimationForPopup(GameObject popup, Bounds bounds, bool isShow)
    {
        if (!GraphicsSettingBehaviour.WindowsAnimationEnabled)
        {
            return;
        }

        if (_closeForPopUp == null)
        {
            _closeForPopUp = NGUITools.AddChild(Object.FindObjectOfType<UIRoot>().gameObject, (GameObject)Resources.Load("PopUps/Close"));
        }

        // Particle effects are only created while advanced effects are on; ones already created
        // keep playing after the setting is turned off.
        if (SettingsController.GetSetting(SettingsController.SettingsEnum.AdvancedEffects))
        {
            if (_openParticles == null)
            {
                _openParticles = NGUITools.AddChild(Object.FindObjectOfType<UIRoot>().gameObject, Resources.Load("PopUps/OpenPopupEffect") as GameObject);
            }
            if (_closeParticles == null)
            {
                _closeParticles = NGUITools.AddChild(Object.FindObjectOfType<UIRoot>().gameObject, Resources.Load("PopUps/ClosePopupEffect") as GameObject);
            }
        }

        _closeForPopUp.SetActive(true);

        _closeForPopUp.transform.localPosition = transform.localPosition;
        // The overlay sits 1 unit in front of the popup on z and takes the popup's bounds for its
        // sprite scale and its position.
        GameObjectUtils.setZPosition(_closeForPopUp, popup.transform.position.z - 1f);
        _closeForPopUp.GetComponentInChildren<UISprite>().transform.localScale = bounds.size;
        _closeForPopUp.transform.localPosition = bounds.center;

        if (!isShow)
        {
            _closeForPopUp.transform.localScale = Vector3.one;

            // When done, iTween calls OnCloseTweenComplete by name on this GameObject, so that
            // method must stay public and keep its name.
            iTween.ScaleTo(
               _closeForPopUp,
               iTween.Hash(
                   "y", 0,
                   "time", 200 / 1000f,
                   "islocal", true,
                   "oncomplete", "OnCloseTweenComplete",
                   "oncompletetarget", gameObject,
                   "easetype", iTween.EaseType.easeOutQuad));
            if (_closeParticles != null)
            {
                _closeParticles.transform.position = _closeForPopUp.transform.position;
                _closeParticles.GetComponentInChildren<ParticleSystem>().Play(true);
            }
        }
        else
        {
            // A popup whose open animation has not finished is put back at y 0 before the new one
            // takes its place.
            if (_popup != null)
            {
                GameObjectUtils.setLocalYPosition(_popup, 0);
            }
            GameObjectUtils.setLocalYPosition(popup, 2000);
            _popup = popup;

            if (_openParticles != null)
            {
                _openParticles.transform.position = _closeForPopUp.transform.position;
                _openParticles.GetComponentInChildren<ParticleSystem>().Play(true);
            }
            GameObjectUtils.setYScale(_closeForPopUp.transform, 0.1f);
            _closeForPopUp.SetActive(false);
            _closeForPopUp.SetActive(true);
            // When done, iTween calls OnOpenAnimationComplete by name on this GameObject.
            iTween.ScaleTo(
               _closeForPopUp,
               iTween.Hash(
                   "y", 1,
                   "time", 200 / 1000f,
                   "islocal", true,
                   "oncomplete", "OnOpenAnimationComplete",
                   "name", "openanim",
                   "oncompletetarget", gameObject,
                   "easetype", iTween.EaseType.easeInQuad));
        }
    }

    /// <summary>
    /// Puts the popup back at y 0, moves the overlay 1 unit behind it, and hides the overlay one
    /// frame later.
    /// </summary>
    public void OnOpenAnimationComplete()
    {
        if (_popup != null)
        {
            GameObjectUtils.setLocalYPosition(_popup, 0);
            GameObjectUtils.setZPosition(_closeForPopUp, _popup.transform.position.z + 1f);
        }

        MonoBehaviourInstance.ExecuteAtNextFrame(() => _closeForPopUp.SetActive(false));
        _popup = null;
    }

    private void ResetAnimation()
    {
        if (_closeForPopUp != null)
        {
            Destroy(_closeForPopUp.gameObject);
            _closeForPopUp = null;
        }

        if (_openParticles != null)
        {
            Destroy(_openParticles.gameObject);
            _openParticles = null;
        }
        if (_closeParticles != null)
        {
            Destroy(_closeParticles.gameObject);
            _closeParticles = null;
        }
    }

    public void OnCloseTweenComplete()
    {
        _closeForPopUp.SetActive(false);
    }

    /// <summary>
    /// Drops destroyed entries, with i-- so the entry that shifts into slot i is not skipped, then
    /// sets each remaining popup's z from its index.
    /// </summary>
    private void PutStackInCoordinates()
    {
        for (int i = 0; i < _popUpStack.Count; i++)
        {
            if (_popUpStack[i] == null)
            {
                _popUpStack.RemoveAt(i);
                i--;
                continue;
            }

            float delta = DISTANCE_BETWEEN_POPUPS;
            Vector3 popupPosition = _popUpStack[i].transform.localPosition;
            popupPosition.z = FIRST_POPUP_POSITION - i * delta;
            _popUpStack[i].transform.localPosition = popupPosition;
        }
       
        // In mobile UI it walks top-down, showing popups until the first one that hides those
        // beneath it (no BasicMobilePopup, or ClosesUnderlyingPopups set) and deactivating
        // everything under that one. For stack A, B, C where only B hides those beneath, C and B
        // stay active and A is hidden. Finding such a popup sets the closed-this-frame flag.
        if (AppGlobalVariables.MobileUI)
        {
            bool popupClosed = false;
            for (var i = _popUpStack.Count - 1; i >= 0; i--)
            {
                if (popupClosed)
                {
                    _popUpStack[i].SetActive(false);
                    continue;
                }

                _popUpStack[i].SetActive(true);

                var basePopup = _popUpStack[i].GetComponent<BasicMobilePopup>();
                if (basePopup == null || basePopup.ClosesUnderlyingPopups)
                {
                    popupClosed = true;
                    _popupsClosedInCurrLoop = true;
                }
            }

            SceneGUIHider.UpdateView();
        }

        HandleBackCover();
    }

    /// <summary>
    /// Loads BackCover from the folder for the current UI mode and adds it, hidden, under this
    /// controller; does nothing once this component or its object is destroyed.
    /// </summary>
    private void InitBackCover()
    {
        if (this == null || gameObject == null)
        {
            return;
        }

        _backCoverForPopUp = NGUITools.AddChild(gameObject, Resources.Load(UIPath + "BackCover") as GameObject);
        _backCoverForPopUp.SetActive(false);
    }

    /// <summary>
    /// Matches by substring and returns the lowest active popup in the stack whose name contains
    /// name.
    /// </summary>
    private GameObject GetActivePopUpByName(string name)
    {
        foreach (GameObject gameObject in _popUpStack)
        {
            if (gameObject.activeSelf && (gameObject.name.Contains(name)))
            {
                return gameObject;
            }
        }
        return null;
    }

    public void registerPopUpsInContainerContainsName(GameObject scanningArea, string name, GameObject gameObject)
    {
        // Registers the children of scanningArea found by name under gameObject's name.
        GameObject[] registerPopups = GameObjectUtils.childsContainsName(scanningArea, name, true);
        Instance.RegisterExistPopUps(registerPopups, gameObject);
    }

    private static bool AlertsFromLoadingAtlas
    {
        get { return Scene.CurrentScene == "login" || Scene.CurrentScene == "loading"; }
    }

    /// <summary>
    /// Messages containing ObserverException open a button alert that can report to developers; any
    /// other message, or one whose alert failed to open, goes to AlertsManager.
    /// </summary>
    public void showMessage(string message)
    {
        //hack
        if (message.Contains("ObserverException"))
        {
            var alertWindow = ShowAlertWithButton(message);
            if (alertWindow != null)
            {
                alertWindow.InitReportToDevelopers("ObserverException", message);

                return;
            }
        }
        //hack end
        AlertsManager.ShowAlert(message);
    }

    public void showReconnectMessage()
    {
        // Deferred until popups are initialised, since showPopUp returns null before then.
        GameController.Instance.WaitForPopupsInitedAndCall(() =>
                {
                    string msg = AstroLordsLocalization.getValue("GAME_CONNECTION_LOST");
                    AlertWithButton alert = ShowAlertWithButton(msg);
                    alert.InitReconnect(msg);
                }
            );
    }

    public void ShowReportToDevelopersAlert(string alert, string messageToDevelopers)
    {
        // Shows the alert text to the player and sends it, with the extra message, to the problem
        // logger.
        Instance.showAlertWithMessageKey(alert);
        ProblemLoggerController.SendToDevelopers(alert, messageToDevelopers, null);
    }

    public AlertWithButton ShowAlertWithButton(string message)
    {
        GameObject popup;
        // Same scene test as AlertsFromLoadingAtlas; login and loading use their own alert popup.
        if (Scene.CurrentScene == "login" || Scene.CurrentScene == "loading")
        {
            popup = showPopUpWithData("General/AlertWithButtonLoading", message);
        }
        else
        {
            popup = showPopUpWithData("General/AlertWithButton", message);
        }
        if (popup == null)
        {
            return null;
        }
        return popup.GetComponent<AlertWithButton>();
    }

    /// <summary>
    /// Formats only when arguments are given, so ("{0}_TITLE", "SHIP") gives "SHIP_TITLE". Any
    /// localisation key found in the text may instead trigger a playthrough alert, which ends the
    /// call; otherwise the text is localised and shown.
    /// </summary>
    public void showAlertWithMessageKey(string messageKey, params object[] arg0)
    {
        if (arg0.Length > 0)
            messageKey = string.Format(messageKey, arg0);
        List<string> keys = AstroLordsLocalization.GetKeysFromFormattedText(messageKey);
        foreach (string keyitem in keys)
        {
            if (PlaythroughController.ShowPlayThroughAlertIfNeeded(keyitem))
            {
                return;
            }
        }

        String message = AstroLordsLocalization.insertFormattedText(messageKey);
        AlertsManager.ShowAlert(message);
    }

    public void showFormatMessage(string format, params object[] arg0)
    {
        showAlertWithMessageKey(format, arg0);
    }

    public void showLocalizedMessage(string message)
    {
        showAlertWithMessageKey(message);
    }

    public void showAlertWithServerErrorMessage(string serverErrorString)
    {
        showAlertWithMessageKey(serverErrorString);
    }

    /// <summary>
    /// Returns the lowest active popup in the stack, not the top one.
    /// </summary>
    public GameObject getActivePopUp()
    {
        foreach (GameObject gameObject in _popUpStack)
        {
            if (gameObject.activeSelf)
            {
                return gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the top entry whether or not it is active, and null when the stack is empty.
    /// </summary>
    public GameObject getLastActivePopUp()
    {
        if (_popUpStack.Count == 0)
        {
            return null;
        }
        return _popUpStack[_popUpStack.Count - 1];
    }

    /// <summary>
    /// Topmost popup that hides those beneath it, by the same rule PutStackInCoordinates uses in
    /// mobile UI.
    /// </summary>
    public GameObject GetLastPopupClosingUnderlying()
    {
        if (_popUpStack.Count == 0)
        {
            return null;
        }

        for (int i = _popUpStack.Count - 1; i >= 0; i--)
        {
            var basePopup = _popUpStack[i].GetComponent<BasicMobilePopup>();
            if (basePopup == null || basePopup.ClosesUnderlyingPopups)
            {
                return _popUpStack[i];
            }
        }

        return null;
    }

    public int GetOpenedPopupsCount()
    {
        return this._popUpStack.Count;
    }

    /// <summary>
    /// Returns the data of the lowest active popup that has a BaseObserverBehaviour.
    /// </summary>
    public object getActivePopUpData()
    {
        foreach (GameObject gameObject in _popUpStack)
        {
            if (gameObject.activeSelf && null != gameObject.GetComponent<BaseObserverBehaviour>())
            {
                return gameObject.GetComponent<BaseObserverBehaviour>().Data;
            }
        }
        return null;
    }

    /// <summary>
    /// Sends each active observer popup its own current data again so that it refreshes.
    /// </summary>
    public void updateActivePopUpData()
    {
        foreach (GameObject gameObject in _popUpStack)
        {
            if (!gameObject.activeSelf)
            {
                continue;
            }

            var observerBehaviour = gameObject.GetComponent<BaseObserverBehaviour>();
            if (null == observerBehaviour)
            {
                continue;
            }

            observerBehaviour.DataChanged(observerBehaviour.Key, observerBehaviour.Data);
        }
    }

    /// <summary>
    /// Pushes the same data object to every active observer popup in the stack.
    /// </summary>
    public void updateActivePopUpWithData(object data)
    {
        foreach (GameObject gameObject in _popUpStack)
        {
            if (!gameObject.activeSelf)
            {
                continue;
            }

            BaseObserverBehaviour observerBehaviour = gameObject.GetComponent<BaseObserverBehaviour>();
            if (null == observerBehaviour)
            {
                continue;
            }

            observerBehaviour.DataChanged(observerBehaviour.Key, data);
        }
    }

    public void updatePopUpWithData(string name, object data)
    {
        var gameObject = GetActivePopUpByName(name);
        if (gameObject == null)
        {
            return;
        }
        BaseObserverBehaviour observerBehaviour = gameObject.GetComponent<BaseObserverBehaviour>();
        if (null == observerBehaviour)
        {
            return;
        }
        observerBehaviour.DataChanged(observerBehaviour.Key, data);
    }

    /// <summary>
    /// Closes through the CloseAll message, then marks the frame and re-lays out the stack; does
    /// nothing while closing is disabled.
    /// </summary>
    public void closeAllPopups()
    {
        if (_popupClosingDisabled)
        {
            return;
        }
        onAnimatePopUp(null, PopUpMessage.CloseAll);
        OnPopupsClosed();
        PutStackInCoordinates();
    }

    /// <summary>
    /// Only the handler matching messageType acts, because || stops at the first true; an unknown
    /// type returns false. The back cover is refreshed in every case.
    /// </summary>
    public bool onAnimatePopUp(UITweener tweener, PopUpMessage messageType)
    {
        bool messageWasSucessfullyHandled = handleShowPopUp(messageType, tweener)
                         || handleHidePopUp(messageType)
                         || handleHideAllPopUps(messageType);

        showBackCover(_popUps.Count > 0);

        return messageWasSucessfullyHandled;
    }

    private void showBackCover(bool isShowed)
    {
        HandleBackCover();
    }

    /// <summary>
    /// Works on the tweener list: plays the top tweener in reverse, removes it, notifies
    /// onClosePopUp and plays the next one forward. An empty list still counts as handled.
    /// </summary>
    private bool handleHidePopUp(PopUpMessage messageType)
    {
        if (messageType != PopUpMessage.ClosePopUp)
        {
            return false;
        }

        if (_popUps.Count == 0)
        {
            return true;
        }

        UITweener lastPopUp = _popUps[_popUps.Count - 1];
        lastPopUp.Play(false);
        _popUps.RemoveAt(_popUps.Count - 1);
        if (onClosePopUp != null)
        {
            onClosePopUp(lastPopUp.gameObject);
        }

        if (_popUps.Count == 0)
        {
            return true;
        }

        lastPopUp = _popUps[_popUps.Count - 1];
        NGUITools.SetActive(lastPopUp.gameObject, true);
        lastPopUp.Play(true);

        return true;
    }

    private bool handleHideAllPopUps(PopUpMessage messageType)
    {
        if (messageType != PopUpMessage.CloseAll)
        {
            return false;
        }

        // Clears the existing controller's stack first, then walks _popUpStack top-down, notifying
        // with index 0 and deactivating and removing each popup.
        _existingPopUp.ClearStack();

        for (int i = _popUpStack.Count - 1; i >= 0; i--)
        {
            if (onClosePopUp != null)
            {
                onClosePopUp(_popUpStack[i]);
            }
            if (onClosePopUpInStack != null)
            {
                onClosePopUpInStack(_popUpStack[i], 0);
            }
            if (_popUpStack[i] != null)
            {
                NGUITools.SetActive(_popUpStack[i], false);
            }

            _popUpStack.RemoveAt(i);
        }

        return true;
    }

    /// <summary>
    /// Opens the tweener's GameObject by name; for OpenPopUp the tweener must not be null.
    /// </summary>
    private bool handleShowPopUp(PopUpMessage messageType, UITweener tweener)
    {
        if (messageType != PopUpMessage.OpenPopUp)
        {
            return false;
        }

        showPopUp(tweener.gameObject.name);

        return true;
    }

    /// <summary>
    /// Shifting the close flags once per frame is what makes PopupsClosedInCurrLoop expire.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        UpdatePopupClosingLoops();
    }

    /// <summary>
    /// Sets the closed-this-frame flag, so callers that check PopupsClosedInCurrLoop hold off
    /// opening popups for this frame and the next.
    /// </summary>
    public void DisableOpeningPopupsInCurrFrame()
    {
        _popupsClosedInCurrLoop = true;
    }

    private void OnPopupsClosed()
    {
        _popupsClosedInCurrLoop = true;
    }

    private void UpdatePopupClosingLoops()
    {
        _popupsClosedInPrevLoop = _popupsClosedInCurrLoop;
        _popupsClosedInCurrLoop = false;
    }

    /// <summary>
    /// Static entry that lets other interfaces set the same flag; ignored before the singleton
    /// exists.
    /// </summary>
    public static void OnInterfaceClosedInCurrLoop()
    {
        if (Instance != null)
        {
            Instance.OnPopupsClosed();
        }
    }

    public static bool PopupsClosedInCurrLoop
    {
        get { return _popupsClosedInCurrLoop || _popupsClosedInPrevLoop; }
    }

    /// <summary>
    /// Scans UIRoot.list from the end and returns the last root that is active in the hierarchy, or
    /// null when none is.
    /// </summary>
    public static GameObject GetLastActiveUIRoot()
    {
        int cnt = UIRoot.list.Count;
        GameObject go;
        do
        {
            cnt--;
            if (cnt < 0)
            {
                return null;
            }
            go = UIRoot.list[cnt].gameObject;
        } while (!go.activeInHierarchy);

        return go;
    }


}
