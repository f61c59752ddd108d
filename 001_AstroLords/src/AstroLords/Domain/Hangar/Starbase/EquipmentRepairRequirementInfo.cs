/*
 * Reads the repair requirement for one piece of equipment from a command payload. It takes a long
 * point total, the energy and worker consumption, and the credit and mineral costs.
 */
using AstroLords.Controllers.Hangar;
using Astrolords.Datatypes;

namespace AstroLords.Domain.Hangar.Starbase
{
	public class EquipmentRepairRequirementInfo
	{
		public readonly long points;
		public readonly int energy;
		public readonly int workers;
		public readonly int credits;
		public readonly int minerals;

		public EquipmentRepairRequirementInfo(CommandData data)
		{
			this.points = data.GetLong("points");
			CommandData consumption = data.GetCommandData("consumption");
			this.energy = consumption.GetInt("energy");
			this.workers = consumption.GetInt("workers");
			CommandData price = data.GetCommandData("price");
			// Costs sit two levels down, under price and then countables. Their keys are
			// upper-case, unlike the lower-case keys above.
			CommandData consumables = price.GetCommandData("countables");
			this.credits = consumables.GetInt("CREDITS");
			this.minerals = consumables.GetInt("MINERALS");
		}
	}
}
