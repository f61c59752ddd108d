/*
 * Sends a request with no fields of its own. Both overrides only defer to TimeoutCommand.
 */
using Astrolords.Datatypes;
using AstroLords.Services;
using Assets.Scripts.AstroLords.Net;

namespace AstroLords.Commands{
	public sealed class ClearAccountDataCommand: TimeoutCommand {

		public ClearAccountDataCommand() : base(1024) {
		} 

		protected override void DoPrepareRequest(CommandData data) {
			base.DoPrepareRequest(data);
		}

		protected override Response DoProcessResponse(CommandData data) {
			return base.DoProcessResponse(data);
		}
	}
}
