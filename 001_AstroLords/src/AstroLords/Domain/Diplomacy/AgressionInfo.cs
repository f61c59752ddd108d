/*
 * A relation record for an aggression. Its bases are created as AgressionBaseInfo, and their
 * attack counts are summed into currentAttackCount while the base constructor loads them. After
 * that, the relationship is set from the player type, and the statistics are read from the same
 * data.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.Missions.Result;
using AstroLords.Services;

namespace AstroLords.Domain.Diplomacy
{
	public sealed class AgressionInfo : DiplomacyRelationInfo
	{
		public DiplomacyStatistics statistics;

		public AgressionInfo(string name) : base(name)
		{
		}

		public AgressionInfo(CommandData data) : base(data, ObtainedAccessLevel.NONE)
		{
			relationship = playerType == PlayerType.USER ? DiplomacyRelationship.UNION : DiplomacyRelationship.ENEMY;
			statistics = CommandDataUtils.getTypeOrNull<DiplomacyStatistics>(data, "statistics");
		}

		public override DiplomacyRelationshipType RelationshipType
		{
			get
			{
				return DiplomacyRelationshipType.Agression;
			}
		}

		protected override DiplomacyBaseInfo getBaseByCommandData(CommandData baseData)
		{
			var bData = new AgressionBaseInfo(baseData);
			currentAttackCount += bData.attacks;
			return bData;
		}

		public int spies
		{
			get
			{
				// This reads statistics, so the data must have carried a statistics entry.
				return statistics.enemySpies;
			}
		}

		protected override System.Type getBaseType
		{
			get
			{
				return typeof(AgressionBaseInfo);
			}
		}
	}
}
