/*
 * Runs the popup shown when the player lacks deuterium: Start wires the cancel button to close the
 * current popup and the add button to open the deuterium purchase flow through ControlPanel. It
 * also holds static logic that opens a payment page chosen by the platform flags in
 * AppGlobalVariables. In the Evvitra branch no page opens right away; a login request is sent, and
 * its callback parses the returned auth tokens and chooses between the Steam template and the
 * generic payment URL. ShowPopup delegates display to PlaythroughController.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using AstroLords.AccountSettings;
using Astrolords.Datatypes;
using AstroLords.Premium;
using UnityEngine;
using Assets.Scripts.AstroLords.Global;
using Assets.Scripts.Base.Logic;
using Assets.Scripts.GUI.Popups.WithdrawTritium;

namespace Assets.Scripts.GUI.Popups.DeuteriumExchangeGUIScripts
{
    /// <summary>
    /// Displayed when player doesn't have enough deuterium to perform an action.
    /// </summary>
    public class NotEnoughDauterium : MonoBehaviour
    {
        /// <summary>
        /// Both listeners are assigned in the inspector; Start dereferences them with no null
        /// check, so an unassigned one throws when the component starts.
        /// </summary>
        [SerializeField]
        private UIEventListener _addDeuteriumButton;
        
        [SerializeField]
        private UIEventListener _cancelButton;
        
        #region Init
		
        /// <summary>
        /// Handlers are attached once, in Start, so clicks before the component starts reach no
        /// handler.
        /// </summary>
        private void Start()
        {
            _cancelButton.onClick += ClosePopup;
            _addDeuteriumButton.onClick += OpenPaymentMethodSelectionPopup;
        }
        #endregion
        
        #region Callbacks
		
        private void ClosePopup(GameObject go)
        {
            PopUpController.Instance.closePopup();
        }
        
        private void OpenPaymentMethodSelectionPopup(GameObject go)
        {
            // This popup is not closed here; the purchase flow is opened through ControlPanel
            // while this popup stays as it is.
            ControlPanel.ShowBuyDeuterium();
        }

        /// <summary>
        /// ForEvvitra is checked first, so it wins over ForSteam if both are set. That branch opens
        /// the page later, from the login request callback.
        /// </summary>
        private static void OpenURL()
        {
            if (AppGlobalVariables.ForEvvitra)
            {
                // The page is chosen and opened later in OnAuthTypesReceivedForSteam, once the
                // server replies.
                AccountSettingsController.SendGetLoginRequestForSteam(OnAuthTypesReceivedForSteam);
            }else {
                string webAddress = string.Empty;
                if (AppGlobalVariables.ForSteam)
                {
                    var paymentSteamURL = ConfigGamePortals.GetCurr().PaymentSteamURL;
                    // In this branch the PaymentSteamURL template gets a single argument, the
                    // Steam auth token, as {0}.
                    webAddress = String.Format(paymentSteamURL, AppGlobalVariables.AuthTokenSteam);
                    URLTools.OpenURL(webAddress, String.Empty);
                }else
                {
                    
                    // The generic PaymentURL is opened as configured, with no formatting.
                    webAddress = ConfigGamePortals.GetCurr().PaymentURL;
                    
                    URLTools.OpenURL(webAddress, String.Empty);
                }
            }
        }
        
        private static void OnAuthTypesReceivedForSteam(CommandData responseData, CommandData requestData)
        {
            Dictionary<AuthType, string> authTypes = ParceAuthTypeReceive(responseData);
            // The indexer throws KeyNotFoundException when the response had no entry for the
            // current authType, for example a response with only "login" while authType is VK; in
            // that case no page opens.
            string authToken = authTypes[AppGlobalVariables.authType];
            Debug.Log(authToken);
            var steamBeanneAuthToken = "";
            // The check is case-sensitive, and only the token for the current auth type is tested;
            // any other token falls through to the generic payment page.
            if (authToken.Contains("stm_"))
            {
                var paymentSteamURL = ConfigGamePortals.GetCurr().PaymentSteamURL;
                // Here the template gets two arguments: {0} is the lowercased client language and
                // {1} is the Evvitra token.
                steamBeanneAuthToken = String.Format(paymentSteamURL, AppGlobalVariables.ClientLanguage.ToLower(),AppGlobalVariables.AuthTokenEvvitra);
                Debug.Log(steamBeanneAuthToken);
                URLTools.OpenURL(steamBeanneAuthToken, String.Empty);
            }
            else
            {
                // Same generic PaymentURL as the non-Steam branch of OpenURL.
                URLTools.OpenURL(ConfigGamePortals.GetCurr().PaymentURL, String.Empty);
            }
        }
        
        /// <summary>
        /// Each server key is checked on its own and only keys present in the response are added,
        /// so an empty response gives an empty map. Every AuthType is added at most once, so Add
        /// never meets a duplicate. Some keys map to differently named values: "APPLE" to
        /// APPLE_GAMECENTER, "IFA" to DEVICE and "GAME_XP" to GAMEXP.
        /// </summary>
        private static Dictionary<AuthType, string> ParceAuthTypeReceive(CommandData responseData)
        {
            Dictionary<AuthType, string> authTypes = new Dictionary<AuthType, string>();
            if (responseData.ContainsKey("login"))
            {
                authTypes.Add(AuthType.LOGIN, responseData.GetString("login"));
            }
            if (responseData.ContainsKey("FACEBOOK"))
            {
                authTypes.Add(AuthType.FACEBOOK, responseData.GetString("FACEBOOK"));
            }
            if (responseData.ContainsKey("GOOGLE"))
            {
                authTypes.Add(AuthType.GOOGLE, responseData.GetString("GOOGLE"));
            }
            if (responseData.ContainsKey("APPLE"))
            {
                authTypes.Add(AuthType.APPLE_GAMECENTER, responseData.GetString("APPLE"));
            }
            if (responseData.ContainsKey("VK"))
            {
                authTypes.Add(AuthType.VK, responseData.GetString("VK"));
            }
            if (responseData.ContainsKey("TWITTER"))
            {
                authTypes.Add(AuthType.TWITTER, responseData.GetString("TWITTER"));
            }
            if (responseData.ContainsKey("IFA"))
            {
                authTypes.Add(AuthType.DEVICE,  responseData.GetString("IFA"));
            }

            if (responseData.ContainsKey("EVVITRA"))
            {
                authTypes.Add(AuthType.EVVITRA,  responseData.GetString("EVVITRA"));
            }
            
            if (responseData.ContainsKey("IPLAYER"))
            {
                authTypes.Add(AuthType.IPLAYER,  responseData.GetString("IPLAYER"));
            }
            if (responseData.ContainsKey("GAME_XP"))
            {
                authTypes.Add(AuthType.GAMEXP,  responseData.GetString("GAME_XP"));
            }

            return authTypes;
        }

        #endregion
        public static void ShowPopup()
        {
            // Nothing is opened directly; the NotEnoughDeuterium error code is handed to
            // PlaythroughController, which decides what is shown.
            PlaythroughController.ShowPlayThroughAlertIfNeeded(AppGlobalConstants.ErrorCodes.NotEnoughDeuterium);
        }

      
    }
}
