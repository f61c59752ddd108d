/*
 * On a received union offer, registers with DiplomacyService an offer from the upper-cased sender
 * username, then lets the base class push the event notification.
 */
using Astrolords.Datatypes;
using AstroLords.Services;

namespace AstroLords.Notifications
{
    internal sealed class UnionOfferEventNotificationHandler : GeneralEventNotificationHandler
    {
        public UnionOfferEventNotificationHandler(): base()
        {}

        public override void OnCommandResult(CommandData commandData)
        {
            string player = commandData.GetCommandData("data").GetString("username").ToUpper();
            BaseService<DiplomacyService>.instance.CreateUnionOfferToMe(player);
            base.OnCommandResult(commandData);
        }
    }
}
