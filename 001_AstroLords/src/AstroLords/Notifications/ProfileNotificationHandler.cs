/*
 * Handles the server's profile gift command by wrapping its data in a ProfileNotification and
 * pushing it through NotificationManager; failures are ignored.
 */
using System;
using AstroLords.Commands;
using AstroLords.Domain;
using AstroLords.Domain.Events;
using Astrolords.Datatypes;

namespace AstroLords.Notifications
{
    internal sealed class ProfileNotificationHandler : ICommandHandler
    {
        public void OnCommandResult(CommandData commandData)
        {
            NotificationManager.PushNotification(new ProfileNotification(commandData));
        }

        public void OnCommandFail(Exception exception)
        {
        }
    }
}
