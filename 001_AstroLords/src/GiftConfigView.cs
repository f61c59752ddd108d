/*
 * Shows one gift option, either as a list entry or in the send-gift popup. Show stores the config,
 * receiver and click handler and fills the title, receiver, deuterium and duration labels. It then
 * loads the icon behind a waiting arrow. ShowSendPopup opens the popup and calls Show with a
 * receiver and no handler. OnSendGiftPressed later sends that stored receiver and config with the
 * typed message.
 */
using static NetworkCommands;
using Astrolords.Datatypes;
using Astrolords.Enums;
using Astrolords.Expressions;
using AstroLords.Domain;
using AstroLords.Domain.Artefacts;
using AstroLords.Domain.Battles;
using AstroLords.Domain.Charts;
using AstroLords.Domain.Clans;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Fractions;
using AstroLords.Domain.Government;
using AstroLords.Domain.LoadingScreen;
using AstroLords.Domain.Modifiers;
using AstroLords.Domain.Payment;
using AstroLords.Domain.Planets;
using AstroLords.Domain.Quests;
using AstroLords.Domain.Ui;
using AstroLords.Domain.Research;
using AstroLords.Scripts.Domain.Battles.BattleLogic;
using AstroLords.Scripts.Tutorial;
using System;
using UnityEngine;

using AstroLords.Clans;
using AstroLords.Player;
using AstroLords.Services;

public class GiftConfigView : MonoBehaviour
{
    [SerializeField]
    private UILabel _title;
    [SerializeField]
    private UILabel _receiverLabel;
    [SerializeField]
    private UILabel _deuterium;
    [SerializeField]
    private UILabel _duration;
    [SerializeField]
    private UITexture _ico;
    [SerializeField]
    private WaitingArrowWithBlackout _icoWaiting;
    [SerializeField]
    private UIInput _messageInput;

    private ProfileConfigGiftInfo _config;
    private Action<ProfileConfigGiftInfo> _onClick;

    private string _receiver;
    /// <summary>
    /// Shows the waiting arrow before starting the picture download, and the download callback
    /// hides it.
    /// </summary>
    void Show(ProfileConfigGiftInfo config, string receiver, Action<ProfileConfigGiftInfo> onClick)
    {
        _onClick = onClick;
        _config = config;
        _receiver = receiver;

        _title.text = config.LocalizedTitle;
        _icoWaiting.ShowWaiting();
        if (_receiverLabel != null)
        {
            _receiverLabel.text = receiver;
        }
        if (_deuterium != null)
        {
            _deuterium.text = config.deuterium.ToString();
        }
        if (_duration != null)
        {
            // The config duration is converted from minutes to milliseconds; for example, 90
            // becomes 90 × 60 × 1000 = 5,400,000.
            _duration.text = ClassExtensions.ToDayHourMinutesSecondsString((long)(config.duration * 60f * 1000f), 3);
        }
        PicturesDownloadManager.GetPicture(config.PicURL, _ico, (success) =>
          {
              _icoWaiting.Hide();
          });
    }

    /// <summary>
    /// Used for list entries, where no receiver is known. The receiver label is set to an empty
    /// string.
    /// </summary>
    public void Show(ProfileConfigGiftInfo config, Action<ProfileConfigGiftInfo> onClick)
    {
        Show(config, string.Empty, onClick);
    }

    /// <summary>
    /// Passes the stored config to the handler given to Show. Does nothing in the send popup, where
    /// the handler is null.
    /// </summary>
    public void OnClick()
    {

        if (_onClick != null)
        {
            _onClick(_config);
        }
    }

    /// <summary>
    /// Sends the gift using the receiver, config and message stored by Show, then closes the popup
    /// without waiting for a reply.
    /// </summary>
    public void OnSendGiftPressed()
    {
        ProfileController2.SendUserGift(_receiver, _config.type, _config.category, _messageInput.text, _config.deuterium);
        PopUpController.Instance.closePopup();
    }

    /// <summary>
    /// Closes this popup and reopens the gift chooser.
    /// </summary>
    public void OnBackPressed()
    {
        PopUpController.Instance.closePopup();
        ChooseGiftView.Show();
    }

    public static void ShowSendPopup(ProfileConfigGiftInfo config, string receiver)
    {
        var route = PopUpController.Instance.showPopUp("Profile/ProfileGiftSendPopUp");
        var view = route.GetComponent<GiftConfigView>();
        view.Show(config, receiver, null);
    }

    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }

    public void OnSmilesPressed()
    {
        ElementSelectionPopup.ShowSmiles(OnSmileSelected);
    }

    /// <summary>
    /// Ignores a null or empty selection. Otherwise the smile is added to the end of the current
    /// message.
    /// </summary>
    private void OnSmileSelected(string selectedSmile)
    {
        if (string.IsNullOrEmpty(selectedSmile))
        {
            return;
        }
        _messageInput.text += selectedSmile;
    }
}
