/*
 * Switches a premium service's state under command 1804. It sends premiumServiceId and the type as
 * an integer after whatever fields the base class adds, and keeps baseId as a readonly field.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.Premium;

namespace AstroLords.Commands.Premium
{
	public class PremiumServiceSwitchState : TimeoutCommand
	{
		public readonly PremiumServiceType premiumType;
		public readonly int id;
		public readonly int baseId;

		public PremiumServiceSwitchState(PremiumServiceType premiumType, int id, int baseId)
			: base(1804)
		{
			this.premiumType = premiumType;
			this.id = id;
			this.baseId = baseId;
		}

		protected override void DoPrepareRequest(CommandData data)
		{
			base.DoPrepareRequest(data);
			data.SetInt("premiumServiceId", id);
			data.SetInt("type", (int)premiumType);
		}
	}
}
