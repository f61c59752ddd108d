/*
 * Shows a localized message popup that can offer up to two shortcut buttons, each leading the
 * player to a game screen. ShowPlayThroughPopup falls back to a plain alert when neither window is
 * given. Otherwise it opens the popup prefab and calls Init, which stores both windows, picks a
 * footer by how many windows are set, and fills each button's label and icon through
 * SetButtonParams. Pressing a button closes the popup and then passes the stored window to
 * OnWindowButtonPressed. That method leaves building placement on the shown asteroid and opens the
 * matching screen.
 */
using AstroLords.Domain;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Buildings.View;
using AstroLords.Core;
using AstroLords.Player;
using AstroLords.Shop;

using UnityEngine;

public class PlayThroughPopup : MonoBehaviour
{
    /// <summary>
    /// Sprite names set in the inspector; SetButtonParams copies one into the button icon for each
    /// window, and some are shared (Build, MainBuildingUpgrade and MarketUpgrade all use
    /// _buildingIconName; DeuteriumBuying and PremiumShip both use _deuteriumIconName).
    /// </summary>
    [SerializeField] private string _shopIconName;
    [SerializeField] private string _premiumIconName;
    [SerializeField] private string _scienceIconName;
    [SerializeField] private string _auctionIconName;
    [SerializeField] private string _deuteriumIconName;
    [SerializeField] private string _habitatIconName;
    [SerializeField] private string _buildingIconName;
    [SerializeField] private string _dilomacyIconName;
    [SerializeField] private string _arenaIconName;
    [SerializeField] private string _minibotsIconName;
    [SerializeField] private string _hangarIconName;
    [SerializeField] private string _cyborgsIconName;
    [SerializeField] private string _shellsIconName;
    [SerializeField] private string _otherIconName;
    /// <summary>
    /// The only icon name with a default value, used just for the TritiumToDeuteriumConverting
    /// button.
    /// </summary>
    [SerializeField] private string _tritiumIcoName = "tritiy-big";

    /// <summary>
    /// Init shows at most one of these footers: one button when only window1 is set, two when both
    /// are set, and none when window1 is None.
    /// </summary>
    [SerializeField] private GameObject _twoButtonsFooter;
    [SerializeField] private GameObject _oneButtonFooter;

    [SerializeField] private UILabel _messageLabel;
    [SerializeField] private UILabel _singleButtonLabel;
    [SerializeField] private UILabel _button1Label;
    [SerializeField] private UILabel _button2Label;

    [SerializeField] private UISprite _singleButtonIco;
    [SerializeField] private UISprite _button1Ico;
    [SerializeField] private UISprite _button2Ico;

    /// <summary>
    /// Set by Init and read by the two button handlers, so each button still knows its target after
    /// the popup is closed.
    /// </summary>
    private PlaythroughController.PlayThroughWindows _window1;
    private PlaythroughController.PlayThroughWindows _window2;

    /// <summary>
    /// Static entry point. Callers pass a localization key for the message and up to two target
    /// windows, with None meaning no button for that slot.
    /// </summary>
    public static void ShowPlayThroughPopup(
        string messageKey, PlaythroughController.PlayThroughWindows window1, PlaythroughController.PlayThroughWindows window2)
    {
        // With nothing to link to, the same message key is shown as an ordinary alert and no popup
        // prefab is created.
        if (window1 == PlaythroughController.PlayThroughWindows.None && window2 == PlaythroughController.PlayThroughWindows.None)
        {
            PopUpController.Instance.showAlertWithMessageKey(messageKey);
            return;
        }
        // The prefab at this path must carry a PlayThroughPopup component. Init is private, so
        // this call is the only place the popup gets configured.
        GameObject popupObj = PopUpController.Instance.showPopUp("General/PlayThroughPopup");
        PlayThroughPopup popupScript = popupObj.GetComponent<PlayThroughPopup>();
        popupScript.Init(messageKey, window1, window2);
    }

    private void Init(string messageKey, PlaythroughController.PlayThroughWindows window1, PlaythroughController.PlayThroughWindows window2)
    {
        _window1 = window1;
        _window2 = window2;

        // The message key is resolved here; button captions use fixed keys chosen in
        // SetButtonParams.
        _messageLabel.text = AstroLordsLocalization.getValue(messageKey);

        // window2 is not checked in this branch, so (None, Shop) shows the message with no
        // buttons. (Shop, None) falls to the next branch and gives a single Shop button, while
        // (Shop, Science) gives two buttons.
        if (window1 == PlaythroughController.PlayThroughWindows.None)
        {
            _twoButtonsFooter.SetActive(false);
            _oneButtonFooter.SetActive(false);
        }
        else if (window2 == PlaythroughController.PlayThroughWindows.None)
        {
            _twoButtonsFooter.SetActive(false);
            _oneButtonFooter.SetActive(true);

            SetButtonParams(_singleButtonLabel, _singleButtonIco, _window1);
        }
        else
        {
            _twoButtonsFooter.SetActive(true);
            _oneButtonFooter.SetActive(false);

            SetButtonParams(_button1Label, _button1Ico, _window1);
            SetButtonParams(_button2Label, _button2Ico, _window2);
        }
    }

    /// <summary>
    /// Maps a window to a localization key and a sprite name. An unlisted window only logs an error
    /// and leaves the label and icon as the prefab had them, but the sizing at the end still runs.
    /// </summary>
    private void SetButtonParams(UILabel buttonLabel, UISprite buttonIco, PlaythroughController.PlayThroughWindows window)
    {
        switch (window)
        {
            case PlaythroughController.PlayThroughWindows.ArenaScene:
                buttonLabel.text = AstroLordsLocalization.getValue("PLAY_THROUGH_ALERT_ARENA_SCENE");
                buttonIco.spriteName = _arenaIconName;
                break;
            case PlaythroughController.PlayThroughWindows.Auction:
                buttonLabel.text = AstroLordsLocalization.getValue("PLAY_THROUGH_ALERT_AUCTION");
                buttonIco.spriteName = _auctionIconName;
                break;
            case PlaythroughController.PlayThroughWindows.Build:
                buttonLabel.text = AstroLordsLocalization.getValue("PLAY_THROUGH_ALERT_BUILD");
                buttonIco.spriteName = _buildingIconName;
                break;
            case PlaythroughController.PlayThroughWindows.DeuteriumBuying:
                buttonLabel.text = AstroLordsLocalization.getValue("PLAY_THROUGH_ALERT_DEUTERIUMBUY");
                buttonIco.spriteName = _deuteriumIconName;
                break;
            // The converter button uses the shared currency-conversion key rather than a
            // PLAY_THROUGH_ALERT key.
            case PlaythroughController.PlayThroughWindows.TritiumToDeuteriumConverting:
                buttonLabel.text = AstroLordsLocalization.getValue("GAME_CONVERT_TRITIUM_FOR_DEUTERIUM");
                buttonIco.spriteName = _tritiumIcoName;
                break;
            case PlaythroughController.PlayThroughWindows.Diplomacy:
                buttonLabel.text = AstroLordsLocalization.getValue("PLAY_THROUGH_ALERT_DIPLOMACY");
                buttonIco.spriteName = _dilomacyIconName;
                break;
            case PlaythroughController.PlayThroughWindows.Equip:
                buttonLabel.text = AstroLordsLocalization.getValue("PLAY_THROUGH_ALERT_EQUIP");
                buttonIco.spriteName = _shellsIconName;
                break;
            case PlaythroughController.PlayThroughWindows.Habitat:
                buttonLabel.text = AstroLordsLocalization.getValue("PLAY_THROUGH_ALERT_HABITAT");
                buttonIco.spriteName = _cyborgsIconName;
                break;
            case PlaythroughController.PlayThroughWindows.MainBuildingUpgrade:
                buttonLabel.text = AstroLordsLocalization.getValue("PLAY_THROUGH_ALERT_UPGRADE_MAIN");
                buttonIco.spriteName = _buildingIconName;
                break;
            case PlaythroughController.PlayThroughWindows.MarketUpgrade:
                buttonLabel.text = AstroLordsLocalization.getValue("PLAY_THROUGH_ALERT_UPGRADE_MARKET");
                buttonIco.spriteName = _buildingIconName;
                break;
            case PlaythroughController.PlayThroughWindows.MinibotsFactory:
                buttonLabel.text = AstroLordsLocalization.getValue("PLAY_THROUGH_ALERT_MINIBOTS_FACTORY");
                buttonIco.spriteName = _minibotsIconName;
                break;
            case PlaythroughController.PlayThroughWindows.Premium:
                buttonLabel.text = AstroLordsLocalization.getValue("PLAY_THROUGH_ALERT_PREMIUM");
                buttonIco.spriteName = _premiumIconName;
                break;
            case PlaythroughController.PlayThroughWindows.PremiumShip:
                buttonLabel.text = AstroLordsLocalization.getValue("PLAY_THROUGH_ALERT_PREMIUM_SHIP");
                buttonIco.spriteName = _deuteriumIconName;
                break;
            case PlaythroughController.PlayThroughWindows.Science:
                buttonLabel.text = AstroLordsLocalization.getValue("PLAY_THROUGH_ALERT_SCIENCE");
                buttonIco.spriteName = _scienceIconName;
                break;
            case PlaythroughController.PlayThroughWindows.Shop:
                buttonLabel.text = AstroLordsLocalization.getValue("PLAY_THROUGH_ALERT_SHOP");
                buttonIco.spriteName = _shopIconName;
                break;
            // Same label and icon as Shop; only OnWindowButtonPressed tells them apart, by opening
            // the unique product category.
            case PlaythroughController.PlayThroughWindows.ShopUniqueTab:
                buttonLabel.text = AstroLordsLocalization.getValue("PLAY_THROUGH_ALERT_SHOP");
                buttonIco.spriteName = _shopIconName;
                break;
            default:
                Debug.LogError("No SetButtonParams for " + window);
                break;
        }

        // The sprite is first set to its native pixel size so that the clamp below starts from
        // real dimensions, then clamped to 70 by 60 with scaleUp off.
        buttonIco.MakePixelPerfect();
        NGUIUtils.ClampSpriteScaleRelatively(buttonIco, xScale: 70f, yScale: 60f, scaleUp: false);
    }

    /// <summary>
    /// The popup is closed before navigation, so the screen opened for _window1 is not stacked
    /// beneath this popup.
    /// </summary>
    public void OnWindow1ButtonPressed()
    {
        Close();
        OnWindowButtonPressed(_window1);
    }

    public void OnWindow2ButtonPressed()
    {
        Close();
        OnWindowButtonPressed(_window2);
    }

    /// <summary>
    /// Dismisses the popup without navigating anywhere.
    /// </summary>
    public void OnClosePressed()
    {
        Close();
    }

    private void Close()
    {
        PopUpController.Instance.closePopup();
    }

    /// <summary>
    /// Public, so a window can be opened directly without the popup. Any building placement on the
    /// shown asteroid is ended first, whichever window is chosen.
    /// </summary>
    public void OnWindowButtonPressed(PlaythroughController.PlayThroughWindows window)
    {
        if (HexBuilder.ShownAsteroidInstance != null)
        {
            HexBuilder.ShownAsteroidInstance.LeavePlacingMode();
        }

        switch (window)
        {
            case PlaythroughController.PlayThroughWindows.ArenaScene:
                Scene.LoadScene("fight");
                break;
            case PlaythroughController.PlayThroughWindows.Auction:
                AuctionView.Show();
                break;
            case PlaythroughController.PlayThroughWindows.Build:
                // Clears the whole popup stack before the construction window is shown.
                PopUpController.Instance.closeAllPopups();

                UIConstructionWindow.Show();
                break;
            case PlaythroughController.PlayThroughWindows.DeuteriumBuying:
                ControlPanel.ShowBuyDeuterium();
                break;
            case PlaythroughController.PlayThroughWindows.TritiumToDeuteriumConverting:
                Assets.Scripts.GUI.Popups.DeuteriumExchangeGUIScripts.PaymentMethodSelection.ShowTritiumConverterPopup();
                break;
            case PlaythroughController.PlayThroughWindows.Diplomacy:
                PopUpController.Instance.showPopUp("diplomacy");
                break;
            case PlaythroughController.PlayThroughWindows.Equip:
                // Uses the general chosen for battle if ArenaModel has one, otherwise a free
                // default captain from the lobby. If the player has no general with that id, the
                // all-generals-busy alert is shown instead of the captain popup.
                long currentGeneralId;
                if (ArenaModel.CurrentGeneralForBattle != null)
                {
                    currentGeneralId = ArenaModel.CurrentGeneralIdForBattle;
                }
                else
                {
                    currentGeneralId = BattleLobbyView.GetFreeDefaultCaptainId();
                }

                LordInfo generalById = PlayerModel.CurrPlayer.GetGeneralById(currentGeneralId);
                if (generalById == null)
                {
                    PopUpController.Instance.showAlertWithMessageKey("ALL_IS_GENERALS_BUSY");
                    break;
                }

                CaptainPopup.ShowPopup(generalById);
                break;
            case PlaythroughController.PlayThroughWindows.Habitat:
                // The habitat, market and minibots plant cases all search the currently shown
                // base. When the building is missing, each shows a server-error alert by key
                // rather than opening a view.
                IReadonlyBuildingModel habitatBuilding = BaseView2.ShownBase.GetBuildingByType(EntityType.Habitat);
                if (habitatBuilding == null)
                {
                    PopUpController.Instance.showAlertWithServerErrorMessage("NO_HABITAT_FOUND");
                    break;
                }
                BaseClient.ShowBuildingPopup(habitatBuilding.Id);
                break;
            case PlaythroughController.PlayThroughWindows.MainBuildingUpgrade:
                // Passes the shown base's id, while the market case below passes the building's
                // own BaseId.
                UpgradeBuildingView.Show(BaseView2.ShownBase.GetBuildingByType(EntityType.MainBuilding).Id, BaseView2.ShownBaseId);
                break;
            case PlaythroughController.PlayThroughWindows.MarketUpgrade:
                IReadonlyBuildingModel marketBuilding = BaseView2.ShownBase.GetBuildingByType(EntityType.Market);
                if (marketBuilding == null)
                {
                    PopUpController.Instance.showAlertWithServerErrorMessage("NO_BASES_WITH_MARKET_FOUND");
                    break;
                }
                UpgradeBuildingView.Show(marketBuilding.Id, marketBuilding.BaseId);
                break;
            case PlaythroughController.PlayThroughWindows.MinibotsFactory:
                IReadonlyBuildingModel factoryBuilding = BaseView2.ShownBase.GetBuildingByType(EntityType.MinibotsPlant);
                if (factoryBuilding == null)
                {
                    PopUpController.Instance.showAlertWithServerErrorMessage("NO_MINIBOTS_FACTORY_FOUND");
                    break;
                }
                BaseClient.ShowBuildingPopup(factoryBuilding.Id);
                break;
            case PlaythroughController.PlayThroughWindows.Premium:
                AstroLords.Premium.PremiumServicesView.Show();
                break;
            case PlaythroughController.PlayThroughWindows.PremiumShip:
                break;
            case PlaythroughController.PlayThroughWindows.Science:
                // The top popup is closed, then all popups. The science view is opened on the next
                // frame, after the closes have run.
                PopUpController.Instance.closePopup();
                PopUpController.Instance.closeAllPopups();

                MonoBehaviourInstance.ExecuteAtNextFrame(() =>
                {
                    ScienceViewPopup.Show();
                });
                break;
            case PlaythroughController.PlayThroughWindows.Shop:
                ShopView2.Show();
                break;
            case PlaythroughController.PlayThroughWindows.ShopUniqueTab:
                ShopView2.Show(ProductCategory.UNIQUE);
                break;
            // A window with no case here only logs an error. When reached from a button, the popup
            // has already closed.
            default:
                Debug.LogError("No play-through window for " + window);
                break;
        }
    }
}
