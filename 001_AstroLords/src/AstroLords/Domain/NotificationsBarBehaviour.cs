/*
 * Drives the notifications bar. On login it records the server tick, and game events after that
 * tick are listed when the panel is toggled. While enabled, it listens for new internal mail and
 * shows the latest letter's text with a message icon. The isPanelOpened flag is shared by the
 * toggle and the mail handler, and the icon stays hidden while the panel is open.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

namespace AstroLords.Domain
{	
	public sealed class NotificationsBarBehaviour : BaseBehaviour
	{
		private const string MESSAGE_ICON_NAME = "messages-icon";
		
		[SerializeField]
		private UILabel allNotificationsString;
		
		[SerializeField]
		private UILabel lastNotification;

		[SerializeField]
		private UISprite notificationSprite;
		
		private Dictionary<Type, string> _typeToSpriteName;
		
		private bool isPanelOpened;
		
		public static void OnLogin()
		{
			// This tick is the lower bound of the event history that OnPanelOpen lists.
			AppGlobalVariables.startNotificationBarTime = AppUtils.serverTick;
		}
		
		public override void OnEnable()
		{
			base.OnEnable();
			// Subscribing here and unsubscribing in OnDisable keeps the static mail event from
			// calling a disabled bar.
			global::AstroLords.InternalMail.MailController.OnNewLetterReceived += OnMailReceived;
		}
		
		public void OnDisable()
		{			
			base.OnDisable();
			global::AstroLords.InternalMail.MailController.OnNewLetterReceived -= OnMailReceived;
		}

		public void OnPanelOpen()
		{			
			// Each call flips the state, so the same handler opens and closes the panel.
			isPanelOpened = !isPanelOpened;
			
			var text = new StringBuilder();
			var eventsInfo = Services.BaseService<Services.EventService>.instance.getEventsByTime(AppGlobalVariables.startNotificationBarTime);
			ListUtils.sortBy(eventsInfo, x => x.time);
			var historyCount = eventsInfo.Count;
			var maxNotificationsInBar = Configs.ConfigController.Instance.getConfig<Configs.EventsConfig>().maxNotificationsInBar;

			// Only the newest maxNotificationsInBar events are taken: with 7 events and a limit of
			// 5, i runs 2 to 6. Events without localization info are skipped but still use a slot.
			for (int i = Mathf.Max(0, historyCount - maxNotificationsInBar); i < historyCount; i++)
			{
				var data = AstroLords.UI.Events.EventsController.getEventItemDataByItem(eventsInfo[i]);
				if (data.localizationInfo == null)
				{
					continue;
				}
				// Inserting at the front puts the newest event's title on the first line.
				text.Insert(0, data.localizationInfo.Title + "\n");
			}
			
			allNotificationsString.text = text.ToString();
			notificationSprite.enabled = !isPanelOpened;
		}

		private void OnMailReceived(Domain.Events.MailEventInfo info)
		{
			lastNotification.text = info.Message;
			// The icon only shows while the panel is closed.
			notificationSprite.enabled = !isPanelOpened;
			
			NGUIUtils.setAtlas(notificationSprite.gameObject, AtlasManager.GetAtlasByName("MainGUIAtlas"));
			NGUIUtils.setSpriteByName (notificationSprite.gameObject, MESSAGE_ICON_NAME);
		}
		
		private void hideLastEvent()
		{
			lastNotification.text = string.Empty;
			notificationSprite.enabled = false;
		}
		
		private Domain.Events.BaseEventInfo getLastEventByTime(long time)
		{
			var lastEventFromService = Services.BaseService<Services.EventService>.instance.getLastEventByTime(time);
			Domain.Events.BaseEventInfo eventInfo = null;

			if (lastEventFromService != null && eventInfo != null)
			{
				return (lastEventFromService.time > eventInfo.time) ? lastEventFromService : eventInfo;
			}
			return (eventInfo == null) ? lastEventFromService : eventInfo;
		}
	}
}
