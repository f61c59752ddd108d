/*
 * Generic command handler for server events: on a result it optionally pushes a plain
 * Notification, then runs an optional callback; failures are ignored.
 * UnionOfferEventNotificationHandler builds on it by overriding the result step.
 */
using System;
using AstroLords.Commands;
using AstroLords.Domain;
using Astrolords.Datatypes;

namespace AstroLords.Notifications
{
    internal class GeneralEventNotificationHandler : ICommandHandler
    {
        private Action _onResult;
        private bool _createsEvent;

        public GeneralEventNotificationHandler(Action onResult = null, bool createsEvent = true)
        {
            _onResult = onResult;
            _createsEvent = createsEvent;
        }

        public virtual void OnCommandResult(CommandData commandData)
        {
            // The notification is pushed before the callback runs.
            if (_createsEvent)
            {
                NotificationManager.PushNotification(new Notification(commandData));
            }
            if (_onResult != null)
            {
                _onResult();
            }
        }

        public void OnCommandFail(Exception exception)
        {
        }
    }
}
