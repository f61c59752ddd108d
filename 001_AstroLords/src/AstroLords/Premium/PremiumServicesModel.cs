/*
 * Keeps the player's premium services keyed by service id and applies server updates to them.
 * Services arrive as command data and are built by PremiumService.Create; when the id is already
 * held, the held instance is updated instead. Their buffs are added through BuffsController, and
 * removal, suspension and resumption also remove or add buffs. Changes notify this model's
 * observers and raise the static events when a service's Active value flips. The query methods
 * search the values by name or config type and return the first match or null.
 */
using AstroLords.Buffs;
using AstroLords.Domain.Premium;
using Astrolords.Domain.Struct;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.Premium.Controller;
using AstroLords.Quests;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AstroLords.Premium
{
    public class PremiumServicesModel : Observable, IPremiumServiceModelControllable
    {
        private Dictionary<long, PremiumService> _services; // индекс - id услуги, значение - модель услуги

        public PremiumServicesModel()
        {
            _services = new Dictionary<long, PremiumService>();
        }

        /// <summary>
        /// These events are static, so handlers are shared across instances and receive the service
        /// name. They fire only when Active changes, never for a service whose state stays the
        /// same.
        /// </summary>
        public static event Action<string> OnServiceBecomeInactive;
        public static event Action<string> OnServiceBecomeActive;

        void IPremiumServiceModelControllable.InitServices(ArrayList data)
        {
            // Replaces all services; items are added without a per-item notification of this
            // model.
            _services.Clear();
            foreach (Astrolords.Datatypes.CommandData commandData in data)
            {
                AddServiceFromCommandData(commandData, false);
            }
        }

        void IPremiumServiceModelControllable.AddServices(ArrayList data)
        {
            // Each added service notifies observers inside the batch bracket.
            StartBatchChange();

            foreach (Astrolords.Datatypes.CommandData commandData in data)
            {
                AddServiceFromCommandData(commandData);
            }

            EndBatchChange();
        }

        PremiumService IPremiumServiceModelControllable.AddService(Astrolords.Datatypes.CommandData data)
        {
            return AddServiceFromCommandData(data);
        }

        void IPremiumServiceModelControllable.RemoveService(long id)
        {
            // An unknown id gives a null model: no buffs are removed and no event is raised, but
            // observers are still notified.
            var model = _services.ContainsKey(id) ? _services[id] : null;
            // Active is read before removal, so the inactive event fires only if the removed
            // service was active.
            var oldActive = model != null && model.Active;
            if (model != null)
                BuffsController.RemovePremiumServiceBuffs(PlayerModel.CurrPlayer.Id, model);
            _services.Remove(id);
            NotifyObservers();
            if (oldActive && model != null && OnServiceBecomeInactive != null)
                OnServiceBecomeInactive(model.Name);
        }

        // update экземпляра услуги
        void IPremiumServiceModelControllable.Prolong(long id, string intervalName, long serverTime)
        {
            ProlongPrivate(id, intervalName, serverTime);
        }

        void IPremiumServiceModelControllable.SetAutoProlong(long id, bool enabled)
        {
            // Assumes the id names a held durable service; the cast result is used directly.
            var service = GetService(id);
            IDurablePremiumServiceControllable iservice = service as IDurablePremiumServiceControllable;

            iservice.SetAutoProlong(enabled);
        }

        void IPremiumServiceModelControllable.SetSuspended(long id, bool suspended)
        {
            var service = GetService(id);
            IDurablePremiumServiceControllable iservice = service as IDurablePremiumServiceControllable;

            // Active is captured before the change. Suspending removes the service's buffs and
            // resuming adds them. Events then fire only if Active actually flipped, so resuming an
            // expired service raises nothing.
            var oldActive = service.Active;
            iservice.SetSuspended(suspended);

            if(suspended)
                BuffsController.RemovePremiumServiceBuffs(PlayerModel.CurrPlayer.Id, service);
            else
                BuffsController.AddPremiumServiceBuffs(PlayerModel.CurrPlayer.Id, service);
            NotifyObservers();
            if (!oldActive && service.Active && OnServiceBecomeActive != null)
                OnServiceBecomeActive(service.Name);
            if (oldActive && !service.Active && OnServiceBecomeInactive != null)
                OnServiceBecomeInactive(service.Name);
        }

        void IPremiumServiceModelControllable.SetSpies(long id, int spies)
        {
            var service = GetService(id);
            // The service under this id is expected to be an auto-espionage model; a mismatch is
            // logged as an error.
            IAutoespionageControllable autoSpy = service as IAutoespionageControllable;

            if (autoSpy == null)
                Debug.LogError("cant set spies, IAutoespionageControllable doesnt exist");

            autoSpy.SetSpies(spies);
            NotifyObservers();
        }

        void IPremiumServiceModelControllable.SetPilots(long id, int pilots)
        {
            var service = GetService(id);
            // The service under this id is expected to be an auto-exploration model; a mismatch is
            // logged as an error.
            IAutoexplorationControllable autoSpy = service as IAutoexplorationControllable;

            if (autoSpy == null)
                Debug.LogError("cant set pilots, IAutoexplorationControllable doesnt exist");

            autoSpy.SetPilots(pilots);
            NotifyObservers();
        }

        public override void NotifyObservers()
        {
            base.NotifyObservers();
        }

        public Dictionary<long, PremiumService> Services { get { return _services; } }

        /// <summary>
        /// Returns the first subscription-type service found, or null. The as cast also yields null
        /// if that service is not durable.
        /// </summary>
        public DurablePremiumService GetPremiumSubscriptionService()
        {
            foreach(PremiumService service in _services.Values)
            {
                if (service.Config.Type == PremiumServicesConfig.PremiumServiceType.PREMIUM_SUBSCRIPTION)
                    return service as DurablePremiumService;
            }
            return null;
        }

        public DurablePremiumService GetPremiumAccountService()
        {
            foreach (PremiumService service in _services.Values)
            {
                if (service.Config.Type == PremiumServicesConfig.PremiumServiceType.PREMIUM_ACCOUNT)
                    return service as DurablePremiumService;
            }
            return null;
        }

        /// <summary>
        /// Returns the first service whose type is either account or subscription, whichever the
        /// enumeration reaches first.
        /// </summary>
        public DurablePremiumService GetPremiumAccountOrSubscriptionService()
        {
            foreach (PremiumService service in _services.Values)
            {
                if (service.Config.Type == PremiumServicesConfig.PremiumServiceType.PREMIUM_ACCOUNT ||
                    service.Config.Type == PremiumServicesConfig.PremiumServiceType.PREMIUM_SUBSCRIPTION)
                    return service as DurablePremiumService;
            }
            return null;
        }

        /// <summary>
        /// Only the first service with that name is checked. A non-durable service counts as
        /// active; a durable one counts as active while it has not expired, even if it is
        /// suspended.
        /// </summary>
        public bool IsActive(string serviceName)
        {
            var services = GetServices(serviceName);
            if (services.Count == 0)
                return false;
            var service = services[0];
            if (service == null)
                return false;
            var dpService = service as DurablePremiumService;
            if (dpService == null)
                return true;
            return !dpService.Expired;
        }

        /// <summary>
        /// Same as IsActive, except that a suspended durable service also counts as inactive.
        /// </summary>
        public bool IsActiveAndUnpaused(string serviceName)
        {
            var services = GetServices(serviceName);
            if (services.Count == 0)
                return false;
            var service = services[0];
            if (service == null)
                return false;
            var dpService = service as DurablePremiumService;
            if (dpService == null)
                return true;
            return !dpService.Expired && !dpService.IsSuspended;
        }

        /// <summary>
        /// Checks expiry only, so a suspended base service still reports active; IsSuspendedOnBase
        /// gives the pause state.
        /// </summary>
        public bool IsActiveOnBase(string serviceName, long baseId)
        {
            BaseRelatedPremiumService service = GetServiceForBase(serviceName, baseId);
            if (service == null)
                return false;
            return !service.Expired;
        }

        public bool IsActiveOnGeneral(string serviceName, long generalId)
        {
            LordRelatedPremiumService service = GetServiceForGeneral(serviceName, generalId);
            if (service == null)
                return false;
            // Active already excludes expired and suspended services, so this is true only for a
            // running, unexpired service.
            return service.Active && !service.Expired;
        }

        public bool IsSuspendedOnBase(string serviceName, long baseId)
        {
            BaseRelatedPremiumService service = GetServiceForBase(serviceName, baseId);
            if (service == null)
                return false;
            return service.IsSuspended;
        }

        public BaseRelatedPremiumService GetServiceForBase(string name, long baseId)
        {
            // Returns the first service with that name whose base id matches. Services of other
            // types with the same name are skipped.
            List<PremiumService> services = GetServices(name);

            foreach (PremiumService service in services)
            {
                BaseRelatedPremiumService bps = service as BaseRelatedPremiumService;
                if (bps == null || bps.BaseId != baseId)
                    continue;
                
                return bps;
            }

            return null;
        }

        public LordRelatedPremiumService GetServiceForGeneral(string name, long generalId)
        {
            List<PremiumService> services = GetServices(name);

            foreach (PremiumService service in services)
            {
                LordRelatedPremiumService bps = service as LordRelatedPremiumService;
                if (bps == null || bps.LordId != generalId)
                    continue;

                return bps;
            }

            return null;
        }

        public bool IsPremiumAccountActive
        {
            get
            {
                // True while the account or subscription service found first has not expired;
                // suspension is not checked.
                DurablePremiumService premiumService = GetPremiumAccountOrSubscriptionService();
                if(premiumService == null)
                    return false;
                return !premiumService.Expired;
            }
        }

        public bool IsPromoPeriod
        {
            get
            {
                // The promo period holds only on servers with subscriptions and only while no
                // subscription service exists. That is read here from BaseModel.PremiumServices
                // rather than from this instance. It is then true if the promo quest is absent or
                // still Started.
                if (!PremiumServicesConfig.ServerWithSubscription)
                    return false;
                if (Assets.Scripts.Base.Logic.BaseModel.PremiumServices.GetPremiumSubscriptionService() != null)
                    return false;
                var promoQuest = QuestsModel.Instance.GetQuestByName(QuestsConfig.PromoPeriod, true);
                return promoQuest == null || promoQuest.Status == QuestStatus.Started;
            }
        }

        // добавляет услугу только в модель, без доб в crate, должны быть получены фабрикой
        private PremiumService AddServiceFromCommandData(Astrolords.Datatypes.CommandData data, bool notifyObservers = true)
        {
            // Create builds a new instance on every call. For an id already held, only the held
            // instance is updated, while the returned value, the event names and the buffs call
            // use the new instance.
            PremiumService service = PremiumService.Create(data);

            // Updating a held service does not notify this model's observers; the service's own
            // observers hear about it from ApplyCommandData.
            if (_services.ContainsKey(service.Id))
            {
                var oldService = _services[service.Id];
                var oldActive = oldService.Active;
                oldService.ApplyCommandData(data);
                if(!oldActive && oldService.Active && OnServiceBecomeActive != null)
                    OnServiceBecomeActive(service.Name);
                if(oldActive && !oldService.Active && OnServiceBecomeInactive != null)
                    OnServiceBecomeInactive(service.Name);
            }
            else
            {
                _services.Add(service.Id, service);
                if(notifyObservers)
                    NotifyObservers();
                // A new service counts as a transition to active only if it arrives active.
                if(service.Active && OnServiceBecomeActive != null)
                    OnServiceBecomeActive(service.Name);
            }
            // Buffs are added on both paths, including when an existing service was updated.
            BuffsController.AddPremiumServiceBuffs(PlayerModel.CurrPlayer.Id, service);

            return service;
        }

        private void ProlongPrivate(long id, string intervalName, long serverTime)
        {
            var service = GetService(id);
            // Prolonging assumes the id names a held durable service.
            IDurablePremiumServiceControllable iservice = service as IDurablePremiumServiceControllable;

            iservice.Prolong(intervalName, serverTime);
        }

        public PremiumService GetService(long id)
        {
            if (_services.ContainsKey(id))
            {
                return _services[id];
            }
            return null;
        }

        public List<PremiumService> GetServices(string name)
        {
            // Always returns a new list, empty when nothing matches, so callers check the count
            // before indexing.
            List<PremiumService> services = new List<PremiumService>();
            foreach(PremiumService service in _services.Values)
            {
                if(service.Name == name)
                {
                    services.Add(service);
                }
            }
            return services;
        }

        /// <summary>
        /// Returns the first match by name among the values, or null.
        /// </summary>
        public PremiumService GetService(string name)
        {
            foreach (PremiumService service in _services.Values)
            {
                if (service.Name == name)
                {
                    return service;
                }
            }
            return null;
        }

    }
}
