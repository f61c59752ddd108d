/*
 * Shows a player's avatar, name and, if those widgets are assigned, their fraction, clan, guild
 * and rank. SetUser clears the widgets, shows a waiting arrow and asks PlayerShortInfoManager for
 * the avatar texture. When that arrives, onUserAvatarDownloaded fetches the player's short info to
 * fill the other widgets. Each async callback first checks that _username still matches, so a late
 * reply for a replaced name is dropped. SetOverridenUsernameSprite shows a fixed sprite and name
 * instead and turns off profile opening on click. While enabled, the component listens for changes
 * to the current player's own avatar.
 */
using Aratog.Extensions;
using Astrolords.Datatypes;
using Astrolords.Enums;
using Astrolords.Expressions;
using AstroLords.Beans;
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
using AstroLords.Domain.Plugins;
using AstroLords.Domain.Queues;
using AstroLords.Domain.Quests;
using AstroLords.Domain.Shipyards;
using AstroLords.Domain.Tutorial;
using AstroLords.Domain.UI;
using AstroLords.Domain.Ui;
using AstroLords.Domain.Research;
using AstroLords.Scripts.Domain.Battles.BattleLogic;
using AstroLords.Scripts.Services;
using AstroLords.Scripts.Tutorial;
using UnityEngine;
using AstroLords.Fractions;
using AstroLords.Clans;
using AstroLords.Player;
using AstroLords.Services;



public class AvatarView : MonoBehaviour
{
    [SerializeField] private UITexture _avatarTexture;
    [SerializeField] private UISprite _avatarSprite;

    [SerializeField] private UILabel _usernameLabel;
    [SerializeField] private UILabel _guildLabel;
    [SerializeField] private UILabel _rankLabel;

    [SerializeField] private FractionConfigView _fractionView;
    [SerializeField] private ClanView _clanView;


    [SerializeField] private WaitingArrowWithBlackout _waiting;

    /// <summary>
    /// The name now shown. The avatar and player-info callbacks compare against it to ignore
    /// replies for a name that has since been replaced.
    /// </summary>
    private string _username;
    /// <summary>
    /// Set by SetOverridenUsernameSprite and cleared by every SetUser call. While it is true,
    /// OnClick does nothing.
    /// </summary>
    private bool _customUsernameAndAvatar;
    [SerializeField] private bool _closePopupOnClick;

    /// <summary>
    /// Falls back to a UITexture on the same GameObject when none is assigned in the inspector.
    /// </summary>
    private void Awake()
    {
        if (_avatarTexture == null)
        {
            _avatarTexture = GetComponent<UITexture>();
        }
    }

    /// <summary>
    /// Subscribes before refreshing, so an own-avatar change made while the object was disabled
    /// still appears on enable.
    /// </summary>
    private void OnEnable()
    {
        PlayerShortInfoManager.OnOwnAvatarChanged += UpdateIfOwnAwatar;
        UpdateIfOwnAwatar();
    }

    private void OnDisable()
    {
        PlayerShortInfoManager.OnOwnAvatarChanged -= UpdateIfOwnAwatar;
    }

    /// <summary>
    /// Only acts when the shown name is the current player's. It re-runs SetUser with force set, so
    /// the unchanged name does not cause an early return.
    /// </summary>
    private void UpdateIfOwnAwatar()
    {
        if (_username != PlayerModel.CurrPlayerName)
        {
            return;
        }
        SetUser(_username, string.Empty, true);
    }

    public string Username
    {
        get { return _username; }
        private set
        {
            if (_username == value)
            {
                return;
            }
            _username = value;
        }
    }

    public void SetUser(string name)
    {
        SetUser(name, string.Empty);
    }

    /// <summary>
    /// Switches to a fixed look: the texture is cleared and hidden, fraction and clan are hidden,
    /// the spinner stops and the sprite is shown. Nothing is requested from the server, and clicks
    /// are ignored afterwards.
    /// </summary>
    public void SetOverridenUsernameSprite(string name, string spriteName)
    {
        _customUsernameAndAvatar = true;
        Username = name;


        if (_avatarTexture != null)
        {
            _avatarTexture.mainTexture = null;
        }
        if (_fractionView != null)
        {
            _fractionView.gameObject.SetActive(false);
        }
        if (_clanView != null)
        {
            _clanView.gameObject.SetActive(false);
        }
        if (_waiting != null)
        {
            _waiting.Hide();
        }
        if (_usernameLabel != null)
        {
            _usernameLabel.text = _username;
        }
        if (_avatarTexture != null)
        {
            _avatarTexture.gameObject.SetActive(false);
        }

        if (_avatarSprite != null)
        {
            _avatarSprite.gameObject.SetActive(true);
            _avatarSprite.spriteName = spriteName;
        }
    }

    /// <summary>
    /// Returns an empty string for -1. Otherwise it joins two localized strings; for example, 2
    /// looks up "GUILD_PREFIX" followed by "GUILD_2_TITLE".
    /// </summary>
    public static string GetGuildText(int guildInd)
    {
        if (guildInd == -1)
        {
            return string.Empty;
        }
        return AstroLordsLocalization.getValue("GUILD_PREFIX") + AstroLordsLocalization.getValue(string.Format("GUILD_{0}_TITLE", guildInd));
    }

    /// <summary>
    /// Returns an empty string for -1. Otherwise, for example, 5 resolves the key
    /// "EF_RANK_5_TITLE".
    /// </summary>
    public static string GetLocalizedRank(int rankInd)
    {
        if (rankInd == -1)
        {
            return string.Empty;
        }
        return AstroLordsLocalization.getValue(string.Format("EF_RANK_{0}_TITLE", rankInd));
    }

    public void SetUser(string name, string avatarID)
    {
        SetUser(name, avatarID, false);
    }

    /// <summary>
    /// Returns early when the name is unchanged unless force is set. Otherwise the widgets are
    /// reset before the avatar request goes out, so old data never shows beside the new name.
    /// </summary>
    public void SetUser(string name, string avatarID, bool force)
    {
        _customUsernameAndAvatar = false;
        if ((_username == name) && !force)
        {
            return;
        }

        Username = name;


        if (_avatarTexture != null)
        {
            _avatarTexture.mainTexture = null;
        }
        if (_fractionView != null)
        {
            _fractionView.gameObject.SetActive(false);
        }
        if (_clanView != null)
        {
            _clanView.gameObject.SetActive(false);
        }
        // Hides before showing, so the arrow restarts even if an earlier request had left it up.
        if (_waiting != null)
        {
            _waiting.Hide();
            _waiting.ShowWaiting();
        }
        if (_avatarTexture != null)
        {
            _avatarTexture.gameObject.SetActive(true);
        }

        if (_avatarSprite != null)
        {
            _avatarSprite.gameObject.SetActive(false);
        }
        if (_avatarTexture != null)
        {
            // The lambda captures the requested name. The callback uses it to tell whether this
            // reply still belongs to the shown user.
            PlayerShortInfoManager.GetAvatar(_username, _avatarTexture,
                (success) => onUserAvatarDownloaded(success, name));
        }
        if (_usernameLabel != null)
        {
            // Alien players get DiplomacyService.AlienBaseTitle and a space before their name.
            // Everyone else shows the plain name.
            if (DiplomacyService.GetPlayerTypeFromName(_username) == PlayerType.ALIEN)
            {
                _usernameLabel.text = DiplomacyService.AlienBaseTitle + " " + _username;
            }
            else
            {
                _usernameLabel.text = _username;
            }
        }

    }

    /// <summary>
    /// Runs whether or not the download succeeded. It only hides the spinner and loads the extra
    /// player details.
    /// </summary>
    private void onUserAvatarDownloaded(bool success, string avatarOwnerName)
    {
        // Unity's overloaded == makes this true once the component has been destroyed while the
        // request was still pending.
        if (this == null || gameObject == null) return;
        if (avatarOwnerName != _username)
        {
            return;
        }
        if (_waiting != null)
        {
            _waiting.Hide();
        }
        // Player info is only requested when at least one widget needs it.
        if (_fractionView != null || _clanView != null || _guildLabel != null || _rankLabel != null)
        {
            PlayerShortInfoManager.Get(avatarOwnerName, (player) =>
            {
                if (this == null || gameObject == null) return;
                // The name is checked again because another SetUser may have run while the info
                // request was in flight.
                if (player == null || _username != player.Name)
                {
                    return;
                }
                if (_fractionView != null)
                {
                    if (player != null && !string.IsNullOrEmpty(player.Fraction))
                    {
                        _fractionView.gameObject.SetActive(true);
                        _fractionView.Show(player.Fraction);
                    }
                    else
                    {
                        _fractionView.gameObject.SetActive(false);
                    }
                }
                if (_clanView != null)
                {
                    if (player != null && !string.IsNullOrEmpty(player.Clan))
                    {
                        _clanView.gameObject.SetActive(true);
                        _clanView.Init(player.Clan);
                    }
                    else
                    {
                        _clanView.gameObject.SetActive(false);
                    }

                }
                if (_guildLabel != null)
                {
                    _guildLabel.text = GetGuildText(player.GuildInd);
                }
                if (_rankLabel != null)
                {
                    _rankLabel.text = GetLocalizedRank(player.RankInd);
                }
            });
        }
    }

    /// <summary>
    /// Opens the shown player's profile, closing the current popup first if _closePopupOnClick is
    /// set.
    /// </summary>
    public void OnClick()
    {
        if (_customUsernameAndAvatar)
        {
            return;
        }
        if (_closePopupOnClick)
        {
            PopUpController.Instance.closePopup();
        }
        ProfileView2.Show(_username);
    }
}
