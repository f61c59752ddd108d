/*
 * Handles the server's trade sale command by wrapping its data in a TradeSaleNotification and
 * pushing it through NotificationManager; failures are ignored.
 */
using System;
using AstroLords.Commands;
using AstroLords.Domain;
using Astrolords.Datatypes;

namespace AstroLords.Notifications
{
    internal sealed class TradeSaleNotificationHandler : ICommandHandler
    {
        public void OnCommandResult(CommandData commandData)
        {
            NotificationManager.PushNotification(new TradeSaleNotification(commandData));
        }

        public void OnCommandFail(Exception exception)
        {
        }
    }
}
