/*
 * Popup over the battle front that renders the scene's asteroid clone into a texture while the
 * scene copy is hidden, and restores the copy when the popup is disabled. Its repeat button leaves
 * the battle, ends the tutorial and requests a new demo battle.
 */
using UnityEngine;
using Astrolords.Datatypes;

using AstroLords.Tutorial;
using Assets.Scripts.AstroLords.Net;

public class BattleFrontPopup : MonoBehaviour {
    [SerializeField]
    private RenderedObjectTexture _rendObj;
    
    GameObject _asteroid;
    /// <summary>
    /// The asteroid is found by its clone name and handed to the renderer before being deactivated.
    /// OnDisable reverses both steps.
    /// </summary>
    void Start() {
        _asteroid = GameObject.Find("AsteroidInBattleFront(Clone)");
        _rendObj.Show(_asteroid.transform);
        _asteroid.SetActive(false);
    }

    void OnDisable() {
        _rendObj.Hide();
        _asteroid.SetActive(true);
    }
    
    /// <summary>
    /// Battle exit and decoration cleanup run before the tutorial reset and the new request.
    /// </summary>
    public void RepeatButtonClick() {
        Debug.Log("repeat");
        BattleClient.ExitBattle ();
        Battle.BattleView.Instance.DestroyDecorations();
        
        TutorialController.EndTutorial(false);
        TutorialHideableButtonsModel.Init();
        NetworkCommandsProcessor.Instance.SendStartDemoBattle(StartDemoBattleResponce);
    }

    /// <summary>
    /// On failure, the server's error string is shown as a message key. On success, the popup is
    /// closed.
    /// </summary>
    static void StartDemoBattleResponce(CommandData responseData, CommandData requestData)
    {
        if (!responseData.GetBool("success"))
        {
            PopUpController.Instance.showAlertWithMessageKey(responseData.GetString("error"));
            return;
        }

        PopUpController.Instance.closePopup();
    }

    public void RegistrationButtonClick() {
    }
    
    void OnEnable() {
        PopUpController.Instance.closeAllPopups();
    }
}
