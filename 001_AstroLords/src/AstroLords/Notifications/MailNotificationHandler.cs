/*
 * Turns internal-mail commands into a MailEventInfo pushed on NotificationManager's mail channel,
 * except mail for the server-notifications mailbox.
 */
using System;
using AstroLords.Commands;
using AstroLords.Domain;
using AstroLords.Domain.Events;
using Astrolords.Datatypes;

namespace AstroLords.Notifications
{
    internal sealed class MailNotificationHandler : ICommandHandler
    {
        public void OnCommandResult(CommandData commandData)
        {
            // Both checks are needed; a command with no data block or no mailbox type skips the
            // filter and is pushed.
            if (commandData.ContainsKey("data") && commandData.GetCommandData("data").ContainsKey("mailBoxTypeId"))
            {
                var mailBoxId = commandData.GetCommandData("data").GetInt("mailBoxTypeId");
                if (mailBoxId == (int) MailBoxType.ServerNotifications)
                {
                    return;
                }
            }

            NotificationManager.PushMailNotification(new MailEventInfo(commandData));
        }

        public void OnCommandFail(Exception exception)
        {
        }
    }
}
