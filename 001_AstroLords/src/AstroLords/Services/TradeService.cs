/*
 * Turns trade notifications into changes to the current player's resources and passes them on
 * through two static events. The notification handler is subscribed and unsubscribed through the
 * base service's register and unregister hooks. Init adds nothing beyond the base.
 */
using System;
using AstroLords.Commands;
using AstroLords.Player;
using AstroLords.Domain;
using AstroLords.Domain.OortCloud;
using AstroLords.Commands.Trade;
using AstroLords.Notifications;
using static BaseLogic.ProductConfig;
using AstroLords.Domain.Guild;
using AstroLords.Configs;
using Assets.Scripts.AstroLords.Player;
using AstroLords.Network.Commands;
using BaseLogic;

namespace AstroLords.Services
{
    public class TradeService : BaseService<TradeService>
    {
        public static event Action<TradeSaleNotification> OnTradeSaleNotificationRecieved;
        public static event Action<AutoPurchaseNotificationData> OnTradeAutoPurchaseNotificationRecieved;

        public TradeService()
        {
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
        /// A sale adds its Profit to credits. An auto-purchase adds Quantity of its type to the
        /// base given by baseId. The player model is updated before the matching event is raised,
        /// so listeners already see the new amounts. Other notification kinds are ignored.
        /// </summary>
        private void OnNotificationReceived(Notification notification)
        {
           if (notification.IsTradeSale)
            {
                TradeSaleNotification tradeSaleNotification = notification as TradeSaleNotification;

                PlayerModel.CurrPlayer.AddToEntitiesCount(EntityType.Credits,  tradeSaleNotification.Profit);

                if  (OnTradeSaleNotificationRecieved != null)
                {
                    OnTradeSaleNotificationRecieved(tradeSaleNotification);
                }
            }
            else if (notification.IsTradeAutoPurchase)
            {
                var tradeAutoPurchaseNotification = notification as AutoPurchaseNotificationData;

                PlayerModel.CurrPlayer.AddToEntitiesCount(tradeAutoPurchaseNotification.type,
                    tradeAutoPurchaseNotification.Quantity, tradeAutoPurchaseNotification.baseId);
                
                if (OnTradeAutoPurchaseNotificationRecieved != null)
                {
                    OnTradeAutoPurchaseNotificationRecieved.Invoke(tradeAutoPurchaseNotification);
                }
            }
        }

        public override void Init()
        {
            base.Init();
        }
    }
}
