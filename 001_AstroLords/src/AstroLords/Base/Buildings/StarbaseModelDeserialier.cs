/*
 * Builds StarbaseModel instances either from parsed parts or from server CommandData. Both
 * CommandData paths call ParseCannonsAndRadars, which pads the slot lists up to the configured
 * slot counts, and then go through the parts overload of Create. CreateAlien builds a minimal
 * model with an empty cards holder, a fixed switch and no radar contents, and passes the given hp
 * as a health override. The player path reads cards, switch state and radar contents, and passes
 * -1 so health comes from buffs.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using Assets.Scripts.Datatypes;
using AstroLords.Cards;
using AstroLords.Base.Buildings;
using AstroLords.Domain;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Domain.Config;
using AstroLords.OortCloud;

namespace AstroLords.Base.Buildings
{
	internal static class StarbaseModelDeserialier
	{
		/// <summary>
		/// type is passed both as the building type and as the starbase type used for buff lord
		/// predicates.
		/// </summary>
		public static StarbaseModel Create(long id, long baseId, int baseInd,
            long playerId, EntityType type, int level, ProcessType processType, ConveyorModel buildingModificationConveyor,
			List<StarbaseCannonModel> cannons, List<StarbaseRadarModel> radars,
			CardsHolder cards, StarbaseSwitch switchModel, int overridenHP, RadarModel radarContents)
		{
            return new StarbaseModel(id, baseId, playerId, type, level, processType, buildingModificationConveyor,
                cannons, radars, cards, switchModel, overridenHP, type, radarContents   
            );
		}
        public static StarbaseModel CreateAlien(CommandData starbaseData, long playerId, long baseId)
		{
			var enabled = starbaseData.GetBool ("enabled");
			var hp = starbaseData.GetInt("hp");
			var level = starbaseData.GetInt("level");
			List<StarbaseRadarModel> radars;
			List<StarbaseCannonModel> cannons;
			ParseCannonsAndRadars (starbaseData, out radars, out cannons);
			// Not switching, so the end time is never read: SwitchingStartTime and
			// SwitchingDuration return 0 when the switch is not switching.
			var switchModel = new StarbaseSwitch (enabled,false,false,long.MaxValue);
            // Id -1, normal process, no conveyor, empty cards and the server hp as the fixed
            // health.
            return StarbaseModelDeserialier.Create(-1, baseId, 0, playerId, EntityType.Starbase, level, ProcessType.NORMAL, null, cannons, radars , new CardsHolder(), switchModel, hp, null);
		}
        
		public static StarbaseModel Create(long id, long baseId, int baseInd, long playerId, EntityType type, int level,  ProcessType processType, ConveyorModel processConveyor, CommandData buildingData, long lastRadarUpdateTime)
		{
		    CommandData conveyorData = null;
            if (buildingData.ContainsKey("conveyer"))
            {
                conveyorData = buildingData.GetCommandData("conveyer");
            }

			List<StarbaseRadarModel> radars;
			List<StarbaseCannonModel> cannons;
			ParseCannonsAndRadars (buildingData, out radars, out cannons);


			var cards = new CardsHolder();
			CardsHolderCommandAdapter.ApplyCommandData(cards, buildingData, true);

			// A "switching" section marks a toggle in progress and supplies its end date and
			// accelerated flag; without it, the switch is idle with end time 0.
			var enabled = buildingData.GetBool ("enabled");
			var switching = buildingData.ContainsKey("switching");
			var accelerated = false;
			long switchignEnd = 0;
			if (switching)
			{
				CommandData switchSection =buildingData.GetCommandData("switching");
				switchignEnd = switchSection.GetLong("endDate");
				accelerated = switchSection.GetBool("accelerated");
			}
			var switchModel = new StarbaseSwitch (enabled,switching,accelerated,switchignEnd);

		    RadarModel radarModel = null;
		    CommandData radarObject = buildingData.GetCommandDataOrNull("radar");
		    if (radarObject != null)
		    {
                radarModel = RadarModel.DeserializeRadar(baseId, radarObject, lastRadarUpdateTime);
		    }

            return Create(id, baseId, baseInd, playerId, type, level, processType, processConveyor, cannons, radars, cards, switchModel, -1, radarModel);
		}

		/// <summary>
		/// Fills missing slots with defaults so the lists always reach the configured counts. With
		/// 4 cannon slots configured and 2 in the data, slots 2 and 3 are added empty with those
		/// indices. Radars come from the "slots" array inside "radar", or start empty when that key
		/// is absent.
		/// </summary>
		private static void ParseCannonsAndRadars(CommandData starbaseData, out List<StarbaseRadarModel> radars, out List<StarbaseCannonModel> cannons)
		{
			cannons = CommandDataUtils.convertArrayToList<StarbaseCannonModel>
				(starbaseData, "cannons");
			for (int i = cannons.Count; i < StarbaseConfig.Instance.cannonSlots.Count; i++)
				cannons.Add(new StarbaseCannonModel(i));

			if(starbaseData.ContainsKey("radar"))
				radars = CommandDataUtils.convertArrayToList<StarbaseRadarModel>
					(starbaseData.GetCommandData("radar"), "slots");
			else
				radars = new List<StarbaseRadarModel>();
			var radarsCount = radars.Count;
			for (int i = radarsCount; i < StarbaseConfig.Instance.radarSlots.Count; i++)
				radars.Add(new StarbaseRadarModel(i, false, false, -1,-1));
		}
	}
}
