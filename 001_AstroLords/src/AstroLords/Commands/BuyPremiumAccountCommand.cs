/*
 * Asks the server to buy a premium account for a named interval, sending only intervalName. The
 * reply becomes a BuyPremiumAccountCommandResponse, and its getCommand hands back the command
 * along with the premiumData it was built with.
 */
using Astrolords.Datatypes;
using AstroLords.Services;
using AstroLords.UI.Premium;

namespace AstroLords.Commands
{
	public sealed class BuyPremiumAccountCommandResponse : Response
	{
		public BuyPremiumAccountCommandResponse(Command command, CommandData data) : base(command, data) { }

		/// <summary>
		/// Uses a direct cast, so it throws if the response was built for any other command type.
		/// </summary>
		public BuyPremiumAccountCommand getCommand
		{
			get { return (BuyPremiumAccountCommand)command; }
		}
	}
	public class BuyPremiumAccountCommand : TimeoutCommand
	{
		public readonly PremiumPopUpData premiumData;
		private string _intervalName;

		/// <summary>
		/// Takes the command id as a parameter so a subclass can reuse this request under another
		/// id; the public constructor always passes BuyPremiumAccount.
		/// </summary>
		protected BuyPremiumAccountCommand(string intervalName, PremiumPopUpData premiumData, ServerCommand commandId) : base((int)commandId) 
		{
			this.premiumData = premiumData;
			_intervalName = intervalName;
		}
		
		public BuyPremiumAccountCommand(string intervalName, PremiumPopUpData premiumData = null) :
			this(intervalName, premiumData, ServerCommand.BuyPremiumAccount) { }
		
		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetString("intervalName", _intervalName);
		}

		protected override Response DoProcessResponse(CommandData data)
		{
			return new BuyPremiumAccountCommandResponse(this, data);
		}
	}
}
