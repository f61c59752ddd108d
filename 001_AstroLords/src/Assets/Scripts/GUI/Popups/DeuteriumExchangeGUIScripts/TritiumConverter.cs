using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Astrolords.Datatypes;
using AstroLords.Player;
using UnityEngine;

namespace Assets.Scripts.GUI.Popups.DeuteriumExchangeGUIScripts
{
    /// <summary>
    /// Converts the tritium the player types into deuterium at the rate of the currency exchange
    /// config. Opened by PaymentMethodSelection.ShowTritiumConverterPopup.
    /// </summary>
    public class TritiumConverter : MonoBehaviour
    {
        [SerializeField]
        private UIInput _tritiumInput;

        [SerializeField]
        private UILabel _deuteriumLabel;

        [SerializeField]
        private UIEventListener _convertButton;

        [SerializeField]
        private UIEventListener _closeButton;

        /// <summary>
        /// What the last conversion sent takes and gives; its answer changes the player's
        /// currencies by these.
        /// </summary>
        private int _sentTritium;
        private int _sentDeuterium;

        #region Init

        /// <summary>
        /// Subscribed for the popup's whole life, so an answer that comes after the popup is
        /// closed still changes the player's currencies.
        /// </summary>
        private void Awake()
        {
            NetworkCommandsProcessor.Instance.OnConverTritiumToDeuteriumResponse += OnConverTritiumToDeuteriumResponse;
        }

        private void OnDestroy()
        {
            NetworkCommandsProcessor.Instance.OnConverTritiumToDeuteriumResponse -= OnConverTritiumToDeuteriumResponse;
        }

        private void Start()
        {
            _closeButton.onClick += ClosePopup;
            _convertButton.onClick += OnConvertClicked;
        }
        #endregion

        #region Callbacks

        /// <summary>
        /// Sent by the input (through its InputChangedRouter) as the player types.
        /// </summary>
        public void OnInputChanged()
        {
            _deuteriumLabel.text = GetDeuterium(GetTritium()).ToString();
        }

        /// <summary>
        /// More tritium than the player holds is refused here, as the other purchases refuse it,
        /// and nothing is sent.
        /// </summary>
        private void OnConvertClicked(GameObject go)
        {
            int tritium = GetTritium();
            if (tritium > PlayerModel.CurrPlayer.EntitiesCount(EntityType.Tritium))
            {
                PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.NotEnoughTritium);
                return;
            }

            _sentTritium = tritium;
            _sentDeuterium = GetDeuterium(tritium);
            NetworkCommandsProcessor.Instance.SendConverTritiumToDeuterium(tritium, null);
        }

        private void OnConverTritiumToDeuteriumResponse(CommandData data)
        {
            string error = NetworkCommandsProcessor.GetError(data);
            if (error != AppGlobalConstants.ErrorCodes.None)
            {
                PopUpController.Instance.showAlertWithMessageKey(error);
                return;
            }

            PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Tritium, _sentTritium);
            PlayerModel.CurrPlayer.AddToEntitiesCount(EntityType.Deuterium, _sentDeuterium);
        }

        private void ClosePopup(GameObject go)
        {
            PopUpController.Instance.closePopup();
        }
        #endregion

        /// <summary>
        /// Text that does not parse, like an empty field, counts as no tritium.
        /// </summary>
        private int GetTritium()
        {
            int tritium;
            int.TryParse(_tritiumInput.text, out tritium);
            return tritium;
        }

        /// <summary>
        /// a tritium give b deuterium: at 3 to 1, 30 tritium give 10 deuterium.
        /// </summary>
        private static int GetDeuterium(int tritium)
        {
            int a, b;
            ConfigCurrencyExchange.Instance.GetRate(EntityType.Tritium, EntityType.Deuterium, out a, out b);
            return tritium * b / a;
        }
    }
}
