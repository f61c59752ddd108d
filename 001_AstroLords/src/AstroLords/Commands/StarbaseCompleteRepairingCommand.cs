using Astrolords.Datatypes;

namespace AstroLords.Commands
{
	/// <summary>
	///     Closes planet state switching and opens energy shields for repairing
	/// </summary>
	public class StarbaseCompleteRepairingCommand : TimeoutCommand
	{
		public readonly long baseId;

		/// <summary>
		///     Create command
		/// </summary>
		/// <param name="baseId"></param>
		public StarbaseCompleteRepairingCommand(long baseId) : base((int) ServerCommand.StarbaseCompleteRepairing)
		{
			this.baseId = baseId;
		}

		/// <summary>
		/// The base is chosen by id alone. The request carries no other fields.
		/// </summary>
		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetLong("baseId", baseId);
			base.DoPrepareRequest(data);
		}
	}
}
