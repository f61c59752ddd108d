/*
 * Adds an end time, a suspended flag and an auto-prolong flag to a premium service. The controller
 * interface prolongs, suspends or toggles auto-prolong, and notifies observers after each change.
 * A service is expired once its end time is below the server tick, and active only when it is
 * neither expired nor suspended.
 */
using Assets.Scripts.AstroLords.Config;
using AstroLords.Domain;
using AstroLords.Domain.Premium;
using Astrolords.Domain.Struct;
using AstroLords.Premium.Controller;
using AstroLords.Quests;
using UnityEngine;

namespace AstroLords.Premium
{
    public class DurablePremiumService : PremiumService,IDurablePremiumServiceControllable
    {
        public DurablePremiumService(Astrolords.Datatypes.CommandData data)
            : base(null)
        {
            if (data == null)
            {
                return;
            }
            ApplyCommandData(data);
        }

        void IDurablePremiumServiceControllable.Prolong(string intervalName, long serverTime)
        {
            long maxMonths = PremiumServicesConfig.Instance.Intervals[intervalName];

            // The extension starts from the later of the current end and the given server time.
            // End 1000, server time 1500 and an interval value of 300 give 1800, while end 2000
            // gives 2300.
            _endTime = MathHlp.Max(_endTime, serverTime) + maxMonths;

            NotifyObservers();
        }

        void IDurablePremiumServiceControllable.SetSuspended(bool suspended)
        {
            SetSuspendedPrivate(suspended);
            NotifyObservers();
        }

        void IDurablePremiumServiceControllable.SetAutoProlong(bool enabled)
        {
            _isAutoProlong = enabled;
            NotifyObservers();
        }

        private long _endTime; // время окончания действия сервиса
        public long EndTime { get { return _endTime; } }

        private bool _isSuspended; // параметр на паузе
        public bool IsSuspended { get { return _isSuspended; } }

        private void SetSuspendedPrivate(bool suspended)
        {
            _isSuspended = suspended;
        }

        private bool _isAutoProlong; // параметр автоматического продления
        public bool IsAutoProlong { get { return _isAutoProlong; } }
            
        public override void ApplyCommandData(Astrolords.Datatypes.CommandData data)
        {
            // All three fields are set before the base call, so the observer notification at the
            // end of the chain sees them.
            _endTime = data.GetLong("endTime");
            _isAutoProlong = data.GetBool("autoprolong");
            _isSuspended = data.GetBool("suspend");
            
            base.ApplyCommandData(data);
        }

        public bool Expired { get { return _endTime < AppGlobalVariables.ServerTick; } }
        public override bool Active { get { return !Expired && !IsSuspended; } }
    }
}
