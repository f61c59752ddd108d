/*
 * Reads an auction win notification: it keeps the whole command, then takes the tritium amount and
 * lot id from its nested data object.
 */
using AstroLords.Commands;
using Astrolords.Datatypes;

namespace AstroLords.Notifications
{
    public class AuctionWinNotification : ICommandAdapter
    {
        public int tritiy;
        public string lotId;
		
        public CommandData 	Data;
		
        public AuctionWinNotification()
        {
        }

        public void ApplyCommandData(CommandData data)
        {
			Data = data;
			data = data.GetCommandData("data");
			tritiy = data.GetInt("tritium");
			lotId = data.GetString("lotId");
        }
    }
}
