/*
 * Wraps an entity container of what a mission consumed, either empty or parsed from server data.
 * It gives the minibot quantity by entity type and the shell quantity by category.
 */
using AstroLords.Domain;
using Astrolords.Datatypes;

namespace AstroLords.Domain.Missions.Result
{
	public class SpentResult : BaseMissionResult
	{
		public EntityContainer SpentContainer;

		public SpentResult() : base()
		{
			SpentContainer = new EntityContainer(false);
		}

		public SpentResult(CommandData data) : base(data)
		{
			SpentContainer = new EntityContainer(data);
		}

		public int minibots
		{
			get { return SpentContainer.GetQuantityInEntityType(EntityType.Minibot); }
		}

		public int shells
		{
			get { return SpentContainer.GetQuantityByCategory(EntityCategory.Shell); }
		}
	}
}
