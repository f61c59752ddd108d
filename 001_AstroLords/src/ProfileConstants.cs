/*
 * Holds shared profile constants: the avatar request query, an image quality setting, the username
 * pattern and an alert key.
 */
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
using AstroLords.Domain.Quests;
using AstroLords.Domain.Ui;
using AstroLords.Domain.Research;
using AstroLords.Scripts.Domain.Battles.BattleLogic;
using UnityEngine;

public class ProfileConstants
{
    /// <summary>
    /// The player id is added directly after the final "guid=".
    /// </summary>
    public const string DownloadAvatarRequest = "?action=getUserAvatar&width=100&height=100&guid=";
    public const string DownloadAvatarResolution = "";

    public static string Quality = "Simple";
    /// <summary>
    /// Anchored at both ends, so a name must be 3 to 12 characters long, all from the listed set.
    /// </summary>
    public const string NamePattern = "^([A-Za-z0-9\\\\s=_+-]{3,12})$";

    public const string PROFILE_ALERTS_CHANGE_EMAIL = "PROFILE_ALERTS_CHANGE_EMAIL";
}
