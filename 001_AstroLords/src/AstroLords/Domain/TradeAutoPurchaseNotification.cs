/*
 * Wraps one auto-purchase notice: the whole command is parsed into a single
 * AutoPurchaseNotificationData, which is kept in a list.
 */
using System.Collections.Generic;
using AstroLords.Domain.OortCloud;
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
	public sealed class TradeAutoPurchaseNotification : Notification
	{
		public readonly List<AutoPurchaseNotificationData> notificationsList;
		
		public TradeAutoPurchaseNotification(CommandData commandData) : base(commandData)
		{
			notificationsList = new List<AutoPurchaseNotificationData>();
			notificationsList.Add(new AutoPurchaseNotificationData(commandData));
		}
	}
}
