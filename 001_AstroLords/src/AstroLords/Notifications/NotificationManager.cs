/*
 * Connects CommandProcessor to the UI for server notifications. RegisterHandlers binds one handler
 * per notification command. Each handler converts the command data and calls PushNotification or
 * PushMailNotification, which forward it to subscribers of the two static events. Both pushes drop
 * everything while BaseModel.LoggedIn is false. UnRegisterHandlers removes the same nine commands,
 * so keep the two lists in step when a command is added.
 */
using System;
using AstroLords.Commands;
using AstroLords.Domain;
using AstroLords.Domain.Events;
using Assets.Scripts.Base.Logic;
using Astrolords.Datatypes;

namespace AstroLords.Notifications
{
    public static class NotificationManager
    {
        public static event Action<Notification> NotificationReceived = null;
        public static event Action<BaseEventInfo> MailNotificationReceived;

        /// <summary>
        /// Each call creates new handler instances. The GeneralEventNotificationHandler here uses
        /// its defaults, so it pushes a Notification and runs no callback.
        /// </summary>
        public static void RegisterHandlers()
        {
            CommandProcessor.Instance.RegisterHandler(ServerCommand.AuctionOutBidNotification, new AuctionNotificationHandler());
            CommandProcessor.Instance.RegisterHandler(ServerCommand.InternalMailNotification, new MailNotificationHandler());
            CommandProcessor.Instance.RegisterHandler(ServerCommand.InternalMailAutoRemoveCommand, new MailAutoRemoveNotificationHandler());
            CommandProcessor.Instance.RegisterHandler(ServerCommand.ProfileGiftNotification, new ProfileNotificationHandler());
            CommandProcessor.Instance.RegisterHandler(ServerCommand.ScienceNotificationCompleteResearch, new ScienceNotificationHandler());
            CommandProcessor.Instance.RegisterHandler(ServerCommand.TradeNotificationSale, new TradeSaleNotificationHandler());
            CommandProcessor.Instance.RegisterHandler(ServerCommand.TradeNotificationAutoPurchase, new TradeAutoPurchaseNotificationHandler());
            CommandProcessor.Instance.RegisterHandler(ServerCommand.DiplomacyReceiveUnionOffer, new UnionOfferEventNotificationHandler());
            CommandProcessor.Instance.RegisterHandler(ServerCommand.EventNotification, new GeneralEventNotificationHandler());
        }

        /// <summary>
        /// Unregisters by command only, so it removes whatever handlers are currently bound to
        /// these nine commands.
        /// </summary>
        public static void UnRegisterHandlers()
        {
            CommandProcessor.Instance.UnregisterHandler(ServerCommand.AuctionOutBidNotification);
            CommandProcessor.Instance.UnregisterHandler(ServerCommand.InternalMailNotification);
            CommandProcessor.Instance.UnregisterHandler(ServerCommand.InternalMailAutoRemoveCommand);
            CommandProcessor.Instance.UnregisterHandler(ServerCommand.ProfileGiftNotification);
            CommandProcessor.Instance.UnregisterHandler(ServerCommand.ScienceNotificationCompleteResearch);
            CommandProcessor.Instance.UnregisterHandler(ServerCommand.TradeNotificationSale);
            CommandProcessor.Instance.UnregisterHandler(ServerCommand.TradeNotificationAutoPurchase);
            CommandProcessor.Instance.UnregisterHandler(ServerCommand.DiplomacyReceiveUnionOffer);
            CommandProcessor.Instance.UnregisterHandler(ServerCommand.EventNotification);
        }

        public static void PushNotification(Notification notification)
        {
            // Notifications that arrive while logged out are discarded, not queued.
            if (!BaseModel.LoggedIn)
            {
                return;
            }
            // With no subscribers the notification is simply dropped.
            if (NotificationReceived != null)
            {
                NotificationReceived(notification);
            }
        }

        /// <summary>
        /// Mail pushes take a BaseEventInfo, such as the MailEventInfo built by
        /// MailNotificationHandler. They reach only MailNotificationReceived subscribers and pass
        /// the same login check.
        /// </summary>
        public static void PushMailNotification(BaseEventInfo eventNotification)
        {
            if (!BaseModel.LoggedIn)
            {
                return;
            }
            if (MailNotificationReceived != null)
            {
                MailNotificationReceived(eventNotification);
            }
        }
    }
}
