/*
 * Sends user name change requests and forwards profile gift notifications to subscribers of static
 * events. A name change response is followed by SyncCommand.SendUpdateEverything. Subscription to
 * NotificationManager.NotificationReceived follows the base class's registerNotifications and
 * unregisterNotifications hooks.
 */
using System;
using AstroLords.Commands;
using AstroLords.Domain;
using AstroLords.Notifications;

namespace AstroLords.Services
{
    public sealed class ProfileService : BaseService<ProfileService>
    {
        public static event Action<string, string, bool> OnProfileChangeName;
        public static event Action<ProfileGift> OnGiftReceived;

        public void changeUserName(string name)
        {
            ProfileChangeUserName command = new ProfileChangeUserName(name);
            Command.ExecuteWithUIResponder(command, null).AddResponder<ProfileChangeUserNameResponse>(OnChangeUserNameResponse, null);
        }
        
        private void OnChangeUserNameResponse(ProfileChangeUserNameResponse response)
        {
            SyncCommand.SendUpdateEverything();
        }

        protected override void registerNotifications()
        {
            base.registerNotifications();
            NotificationManager.NotificationReceived += OnNotificationReceived;
        }

        protected override void unregisterNotifications()
        {
            base.unregisterNotifications();
            NotificationManager.NotificationReceived -= OnNotificationReceived;
        }

        /// <summary>
        /// Ignores notifications that are not profile notifications and does nothing when
        /// OnGiftReceived has no subscribers; otherwise it passes on the gift carried by the
        /// ProfileNotification.
        /// </summary>
        private void OnNotificationReceived(Notification notification)
        {
            if (!notification.IsProfile || OnGiftReceived == null)
            {
                return;
            }
            OnGiftReceived.Invoke((notification as ProfileNotification).profileGift);
        }

        public override void Init()
        {
            base.Init();
        }
    }
}
