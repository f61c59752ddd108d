/*
 * Runs the payment method selection popup. The static Show opens it by resource path through
 * PopUpController. Start wires the close and help buttons, and OnEnable shows the withdraw-tritium
 * option only for an active premium subscription. The public methods close this popup before
 * opening the tritium converter or the withdraw flow.
 */
using Assets.Scripts.AstroLords.Config;
using AstroLords.Premium;
using System.Diagnostics;
using Assets.Scripts.AstroLords.Global;
using AstroLords.Core;
using Assets.Scripts.Base.Logic;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Assets.Scripts.GUI.Popups.DeuteriumExchangeGUIScripts
{
    public class PaymentMethodSelection : MonoBehaviour
    {
        [SerializeField]
        private UIEventListener _closeButton;
        
        [SerializeField]
        private GameObject _withdrawTritiumButtonParent;

        [SerializeField]
        private UIEventListener _helpButton;
        
        
        #region Init

        public static void Show()
        {
            PopUpController.Instance.showPopUp("DeuteriumExchangeGUI/PaymentMethodSelectionPopup");
        }
		
        private void Start()
        {
            _closeButton.onClick += ClosePopup;
            // A null or empty HelpWithPaymentsURL hides the help button. The click handler is
            // still attached, but a hidden button receives no clicks.
            _helpButton.gameObject.SetActive(!string.IsNullOrEmpty(ConfigGamePortals.GetCurr().HelpWithPaymentsURL));
            _helpButton.onClick += OnWikiClicked;
        }
        #endregion
        
        #region Callbacks

        private void Update()
        { 
        }

        public void OpenTritiumToDeuteriumPopup()
        {
            // This popup is closed before the converter is shown. If the two calls were swapped,
            // closePopup would run after the converter had been opened.
            PopUpController.Instance.closePopup();
            ShowTritiumConverterPopup();
        }

        public static void ShowTritiumConverterPopup()
        {
            PopUpController.Instance.showPopUp("DeuteriumExchangeGUI/TritiumConverterPopup");
        }
		
        public void OpenWithdrawTritiumPopup()
        {
            PopUpController.Instance.closePopup();
            ControlPanel.OnWithdrawTritiumButtonClicked();
        }
        private void ClosePopup(GameObject go)
        {
            PopUpController.Instance.closePopup();
        }

        /// <summary>
        /// The go argument is ignored, and only the FeatureInDevelopment alert is shown.
        /// </summary>
        public void OnNotImplementedButtonClicked(GameObject go)
        {
            PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.FeatureInDevelopment);
        }

        private void OnWikiClicked(GameObject go)
        {
            // The second argument is the localized title passed along with the help URL.
            URLTools.OpenURL(ConfigGamePortals.GetCurr().HelpWithPaymentsURL, AstroLordsLocalization.getValue("HELP_WITH_PAYMENTS_TITLE"));
        }

        /// <summary>
        /// This runs on every enable, not just once, so each time the popup opens the subscription
        /// state is checked again.
        /// </summary>
        private void OnEnable()
        {
            DurablePremiumService premiumService = BaseModel.PremiumServices.GetPremiumSubscriptionService();
            // A missing service hides the withdraw button, and so does one that is expired or
            // suspended. For example, a subscription that is not expired but is suspended gives
            // false.
            bool hasActivePremiumService = (premiumService != null) && !premiumService.Expired && !premiumService.IsSuspended;
            
            _withdrawTritiumButtonParent.SetActive(hasActivePremiumService);
        }
        #endregion
        
      
    }
}
