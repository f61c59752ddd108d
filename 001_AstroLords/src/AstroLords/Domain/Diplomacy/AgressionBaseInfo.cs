/*
 * A base record in an aggression relation. It reads an optional attack count from server data on
 * top of the base fields, and it always denies hangar access and grants no access level.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.Missions.Result;

namespace AstroLords.Domain.Diplomacy
{
	public class AgressionBaseInfo : DiplomacyBaseInfo
	{
		public int attacks;

		public AgressionBaseInfo(CommandData data) : base(data)
		{
		}

		public AgressionBaseInfo(int baseId) : base(baseId)
		{
		}

		public override void ApplyCommandData(CommandData data)
		{
			base.ApplyCommandData(data);

			if(data.ContainsKey("attacks"))
			{
				attacks = data.GetInt("attacks");
			}
		}

		public override bool BanToAccessHangar
		{
			get
			{
				return true;
			}
		}

		public override ObtainedAccessLevel AccessLevel
		{
			get
			{
				return ObtainedAccessLevel.NONE;
			}
		}
	}
}
