/*
 * Turns a profile gift notice into a ProfileGift built from the nested "data" object. It also
 * formats a localized message that names the sender and quotes the gift text.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    /// <summary>
    /// Профильное сообщение, как правило с сообщением от игрока.
    /// </summary>
    public sealed class ProfileNotification : Notification
    {
        public const string NOTIFICATION_FORMAT = "PROFILE_GIFT_NOTIFICATION_FORMAT";

        public ProfileGift profileGift;

        public ProfileNotification(CommandData commandData) : base(commandData)
        {
            var baseData = commandData.GetCommandData("data");

            profileGift = new ProfileGift(baseData);

            Message = string.Format(AstroLordsLocalization.getValue(NOTIFICATION_FORMAT), 
				                        profileGift.senderUserName, 
				                        profileGift.text);
        }

        /// <summary>
        /// Returns false even though a message is set, so the base message check does not treat
        /// this notice as a message notice.
        /// </summary>
        public override bool IsMessageNotification
        {
            get
            {
                return false;
            }
        }
    }
}
