/*
 * Holds the immutable inputs for a general popup: the lord's info, the owner's display name,
 * whether it was opened from a profile, and the player type.
 */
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
using AstroLords.Domain.Queues;
using AstroLords.Domain.Quests;
using AstroLords.Domain.Shipyards;
using AstroLords.Domain.Ui;
using AstroLords.Domain.Research;
using AstroLords.Scripts.Services;
using AstroLords.Scripts.Tutorial;
using AstroLords.Services;
using UnityEngine;


public sealed class GeneralPopUpData
{
    public readonly LordInfo LordInfo;
    public readonly string OwnerName;
    public readonly bool IsOpenFromProfile;
    public readonly PlayerType playerType;

    /// <summary>
    /// The owner name is stored already localized through DiplomacyService for the given player
    /// type, not as the raw name. The player type defaults to USER.
    /// </summary>
    public GeneralPopUpData(LordInfo LordInfo, string ownerName, bool isOpenFromProfile, PlayerType playerType = PlayerType.USER)
    {
        this.LordInfo = LordInfo;
        this.OwnerName = DiplomacyService.GetLocalizedUsername(ownerName, playerType);
        this.IsOpenFromProfile = isOpenFromProfile;
        this.playerType = playerType;
    }
}
