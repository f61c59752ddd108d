/*
 * Holds read-only data for premium purchase pop-ups, plus an obsolete observer that hands changed
 * data to its listener and buys a premium account on confirmation. OneTimePremiumPopUpData pairs a
 * one-time premium type and deuterium amount with a receiver and an arbitrary payload.
 * PremiumPopUpData names the service either directly or by converting a legacy service type
 * through PremiumServicesConfig.
 */
namespace AstroLords.UI.Premium {
    using AstroLords.Domain.Premium;
    using UnityEngine;
    using AstroLords.Services;
    using Zalderex.RecursiveDataTypes;

    public class OneTimePremiumPopUpData : ISendMessageReceiver {
        public readonly OneTimePremiumType type;
        public readonly int deuterium;
        public readonly object data;

        public OneTimePremiumPopUpData(OneTimePremiumType type, int deuterium, GameObject receiver, object data) {
            this.type = type;
            this.deuterium = deuterium;
            this.receiver = receiver;
            this.data = data;
        }

        /// <summary>
        /// Unlike the readonly fields, the receiver can be reassigned after construction.
        /// </summary>
        public GameObject receiver { get; set; }
    }

    public class PremiumPopUpData {
        public readonly string PremiumServiceName;
        public readonly bool IsCloseAllPopUps;
        public readonly string IntervalName;
        public readonly int BaseId;
        public readonly int GeneralId;
        public readonly bool Autoprolong;
        /// <summary>
        /// Starts as false and only the second constructor overrides it, so data built from a plain
        /// service name never asks to close all pop-ups after buying.
        /// </summary>
        public readonly bool CloseAllPopupsAfterBuy = false;

        public PremiumPopUpData(string premiumServiceName, string intervalName, int baseId, int generalId, bool autoprolong) {
            this.PremiumServiceName = premiumServiceName;
            this.IntervalName = intervalName;
            this.BaseId = baseId;
            this.GeneralId = generalId;
            this.Autoprolong = autoprolong;
        }
        public PremiumPopUpData(PremiumServiceType type, string intervalName, int baseId, int generalId, bool autoprolong, bool closeAllPopupsAfterBuy) {
            this.PremiumServiceName = AstroLords.Premium.PremiumServicesConfig.LegacyServiceTypeToName(type);
            this.IntervalName = intervalName;
            this.BaseId = baseId;
            this.GeneralId = generalId;
            this.Autoprolong = autoprolong;
            CloseAllPopupsAfterBuy = closeAllPopupsAfterBuy;
        }
    }

    [System.Obsolete]
    public class PremiumPopUpObserver : BaseRecursiveDataTypeObserverBehaviour<PremiumPopUpData> {
        /// <summary>
        /// Runs the base change handling first, then passes the new data to the listener on this
        /// GameObject.
        /// </summary>
        protected override void DataHasChanged(string key, PremiumPopUpData data) {
            base.DataHasChanged(key, data);
            SetValueToListener (data, gameObject);
        }

        public void onBuyPremiumAccountClick (bool confirmed, string intervalName, int baseId, int generalId, bool autoprolong) {
            // A declined confirmation returns without contacting the premium service.
            if (!confirmed)
                return;
            BaseService<PremiumServiceOld>.instance.buyPremiumAccount (intervalName, intervalName, baseId, generalId, autoprolong);
        }
    }
}
