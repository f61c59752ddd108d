/*
 * Handles the server's auction out-bid command by wrapping its data in an AuctionNotification and
 * pushing it through NotificationManager; failures are ignored.
 */
using System;
using AstroLords.Commands;
using AstroLords.Domain;
using Astrolords.Datatypes;

namespace AstroLords.Notifications
{
    internal sealed class AuctionNotificationHandler : ICommandHandler
    {
        public void OnCommandResult(CommandData commandData)
        {
            NotificationManager.PushNotification(new AuctionNotification(commandData));
        }

        public void OnCommandFail(Exception exception)
        {
        }
    }
}
