/*
 * Auction event that adds a tritium amount to the common fields parsed by BaseEventInfo. The
 * "tritium" key is read unconditionally, unlike the optional keys of the base.
 */
using AstroLords.Base;
using AstroLords.Localisation;
using AstroLords.Player;
using AstroLords.Quests;
using AstroLords.UI.Events;
using Astrolords.Datatypes;
using UnityEngine;
using AstroLords.Domain.Base;
using AstroLords.Domain.Misc;
using AstroLords.Domain.Diplomacy;
using AstroLords.Services;
using AstroLords.Providers;
using Astrolords.Formulas;
using WindowNameEnum = AstroLords.Configs.WindowConfig.WindowNameEnum;


namespace AstroLords.Domain.Events
{
    public sealed class AuctionEventInfo : BaseEventInfo
    {
        public readonly int tritium;
        public AuctionEventInfo(CommandData commandData) : base(commandData)
        {
            tritium = commandData.GetInt("tritium");
        }
    }
}
