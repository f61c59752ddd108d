/*
 * Handles the server's mail auto-remove command by wrapping its data in a
 * MailAutoRemoveNotification and pushing it through NotificationManager; failures are ignored.
 */
using System;
using AstroLords.Commands;
using AstroLords.Domain;
using Astrolords.Datatypes;

namespace AstroLords.Notifications
{
    internal sealed class MailAutoRemoveNotificationHandler : ICommandHandler
    {
        public void OnCommandResult(CommandData commandData)
        {
            NotificationManager.PushNotification(new MailAutoRemoveNotification(commandData));
        }

        public void OnCommandFail(Exception exception)
        {
        }
    }
}
