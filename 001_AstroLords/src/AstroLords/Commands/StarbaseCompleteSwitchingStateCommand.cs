using Astrolords.Datatypes;

namespace AstroLords.Commands
{
	/// <summary>
	///Closes planet state switching
	/// </summary>
	public class StarbaseCompleteSwitchingStateCommand : TimeoutCommand
	{
		private long baseId;

		/// <summary>
		///Create command
		/// </summary>
		/// <param name="baseId"></param>
		public StarbaseCompleteSwitchingStateCommand(long baseId) : base((int)ServerCommand.StarbaseCompleteSwitchState)
		{
			this.baseId = baseId;
		}

		/// <summary>
		/// The request carries the base id and nothing else.
		/// </summary>
		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetLong("baseId", baseId);
			base.DoPrepareRequest(data);
		}
	}
}
