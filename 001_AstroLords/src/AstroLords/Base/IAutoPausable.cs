/*
 * Internal contract for models that can be paused automatically. AutoPaused has a setter, so
 * outside code can switch it, while ManualPaused is read-only. The model also reports the
 * consumption that auto-pausing counts and the ids of its owning base and player.
 * IReadonlyConveyorModel exposes the same pause members read-only.
 */
using AstroLords.Domain;
using AstroLords.Storages;
using AstroLords.Base.Buildings;
using AstroLords.Buffs;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Player;
using AstroLords.Observers;
using AstroLords.OortCloud;
using AstroLords.Commands;
using AstroLords.Datatypes;
using Assets.Scripts.AstroLords.Services;
using static Assets.Scripts.Clean.Configuration.BasesConfig;
using Assets.Scripts.Clean.Configuration.BuffsLimitsConfig;

namespace AstroLords.Base
{
    interface IAutoPausable
    {
        int EnergyConsumption {get;}
        int WorkerConsumption { get; }
        /// <summary>
        /// The only settable member here.
        /// </summary>
        bool AutoPaused { get; set; }
        bool ManualPaused {get;}
        int AutoPausableWorkersConsumption {get;}
        int AutoPausableEnergyConsumption { get; }
        long BaseId { get; }
        long PlayerId { get; }
    }
}
