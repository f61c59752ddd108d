/*
 * Builds an auction notice from a server command. It reads the lot id and the upper-cased user
 * name from the nested "data" object and formats both into the localized message.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
	public sealed class AuctionNotification : Notification
	{
		public const string NOTIFICATION_FORMAT = "AUCTION_NOTIFICATION_FORMAT";

        public readonly string LotId;

        public readonly string Name;

        public AuctionNotification(CommandData commandData) : base(commandData)
        {
            var baseData = commandData.GetCommandData("data");

            LotId = baseData.GetString("lotId");
            Name = baseData.GetString("username").ToUpper();

            Message = string.Format(AstroLordsLocalization.getValue(NOTIFICATION_FORMAT), LotId, Name);
        }
	}
}
