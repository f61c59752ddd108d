/*
 * Handles the server's research-complete command by wrapping its data in a ScienceNotification and
 * pushing it through NotificationManager; failures are ignored.
 */
using System;
using AstroLords.Commands;
using AstroLords.Domain;
using Astrolords.Datatypes;

namespace AstroLords.Notifications
{
    internal sealed class ScienceNotificationHandler : ICommandHandler
    {
        public void OnCommandResult(CommandData commandData)
        {
            NotificationManager.PushNotification(new ScienceNotification(commandData));
        }

        public void OnCommandFail(Exception exception)
        {
        }
    }
}
