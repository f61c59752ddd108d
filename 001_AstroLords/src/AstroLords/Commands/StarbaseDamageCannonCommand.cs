/*
 * Sends a cannon damage request for one base, identified by base id and cannon index, followed by
 * the base class's request fields.
 */
using Astrolords.Datatypes;

namespace AstroLords.Commands
{
	/// <summary>
	///     Damages cannon
	/// </summary>
	public class StarbaseDamageCannonCommand : TimeoutCommand
	{
		/// <summary>
		/// These fields are public and read at preparation time, so later changes still reach the
		/// request.
		/// </summary>
		public long baseId;
		public int index;

		/// <summary>
		///     Create command
		/// </summary>
		/// <param name="baseId"></param>
		/// <param name="index"></param>
		public StarbaseDamageCannonCommand(long baseId, int index) : base((int) ServerCommand.StarbaseDamageCannon)
		{
			this.baseId = baseId;
			this.index = index;
		}

		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetLong("baseId", baseId);
			data.SetInt("index", index);
			base.DoPrepareRequest(data);
		}
	}
}
