/*
 * Builds the starbase view of another player's base from server data: its level, cannon states,
 * radar slots and visibility.
 */
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Domain.Hangar.Starbase;
using Astrolords.Datatypes;

namespace AstroLords.Domain.Diplomacy
{
	public class DiplomacyStarBaseInfo : StarBaseInfo
	{
		public DiplomacyStarBaseInfo(CommandData data)
		{
			Level = data.ContainsKey("level") ? data.GetInt("level") : Level;

			// One placeholder cannon is added per configured slot. The first entries are then
			// replaced by the states sent, and the number of states becomes _cannonCount.
			for(int i = 0; i < _config.cannonSlots.Count; i++)
			{
				cannons.Add(new StarbaseCannonModel(i));
			}

			var cannonsStates = CommandDataUtils.convertArrayToList<StarbaseCannonModel>(data, "cannons");
			_cannonCount = cannonsStates.Count;
			for(var i = 0; i < cannonsStates.Count; i++)
			{
				cannons[i] = cannonsStates[i];
			}

			var radarSlots = CommandDataUtils.convertArrayToList<StarbaseRadarModel>(data, "slots");
			foreach(var slot in radarSlots)
			{
				radars.Add(slot);
			}

			if(!data.ContainsKey("visible"))
				return;
			enabled = data.GetBool("visible");
		}
	}
}
