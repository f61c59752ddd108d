/*
 * Handles trade auto-purchase commands. One command may expand into several notifications, which
 * TradeAutoPurchaseNotification lists and which are pushed one by one in list order; failures are
 * ignored.
 */
using System;
using AstroLords.Commands;
using AstroLords.Domain;
using Astrolords.Datatypes;

namespace AstroLords.Notifications
{
    internal sealed class TradeAutoPurchaseNotificationHandler : ICommandHandler
    {
        public void OnCommandResult(CommandData commandData)
        {
            var w = new TradeAutoPurchaseNotification(commandData);
            foreach (var n in w.notificationsList)
            {
                NotificationManager.PushNotification(n);
            }
        }

        public void OnCommandFail(Exception exception)
        {
        }
    }
}
