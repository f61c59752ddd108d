/*
 * Base premium service holding a name and an id filled from command data. It also holds the Create
 * factory, which picks the subclass for a service from its config, looked up by name.
 */
using Assets.Scripts.AstroLords.Config;
using AstroLords.Domain.Premium;
using Astrolords.Domain.Struct;
using AstroLords.Observers;
using System;
using UnityEngine;

namespace AstroLords.Premium
{
    public class PremiumService : Observable
    {
        /// <summary>
        /// Subclass constructors pass null here, so this returns early and they apply the data
        /// themselves, once.
        /// </summary>
        protected PremiumService(Astrolords.Datatypes.CommandData data)
        {
            if (data == null)
            {
                return;
            }
            ApplyCommandData(data);
        }

        public string Name { get; private set; }
        public int Id { get; private set; }

        public virtual void ApplyCommandData(Astrolords.Datatypes.CommandData data)
        {
            Name = data.GetString("name");
            Id = data.GetInt("id");

            // Overrides set their own fields before calling this, so observers are notified after
            // every level is filled.
            NotifyObservers();
        }

        static public PremiumService Create(Astrolords.Datatypes.CommandData data)
        {
            string name = data.GetString("name");
            PremiumServicesConfig.PremiumServiceConfig serviceConfig = PremiumServicesConfig.Instance.Configs[name];

            // The order of checks matters. A durable subscription or account service becomes a
            // plain durable service before the name checks are reached. Then come the
            // auto-exploration and auto-espionage names, then the base and general types, then
            // durable; everything else is non-durable.
            if (serviceConfig.Durable)
            {
                if (serviceConfig.Type == PremiumServicesConfig.PremiumServiceType.PREMIUM_SUBSCRIPTION || 
                    serviceConfig.Type == PremiumServicesConfig.PremiumServiceType.PREMIUM_ACCOUNT)
                {
                    return new DurablePremiumService(data);
                }
            }

            if (serviceConfig.Name == PremiumServicesConfig.AutoExplorationServiceName)
                return new AutoexplorationModel(data);

            if (serviceConfig.Name == PremiumServicesConfig.AutoEspionageServiceName)
                return new AutoespionageModel(data);
            
            if (serviceConfig.Type == PremiumServicesConfig.PremiumServiceType.APPLYABLE_ON_BASE)
                return new BaseRelatedPremiumService(data);

            if (serviceConfig.Type == PremiumServicesConfig.PremiumServiceType.APPLYABLE_ON_GENERAL)
                return new LordRelatedPremiumService(data);

            if (serviceConfig.Durable)
                return new DurablePremiumService(data);

            return new NonDurablePremiumService(data);
        }

        public virtual bool IsGlobal { get { return true; } }
        /// <summary>
        /// The config is looked up by name on each access.
        /// </summary>
        public PremiumServicesConfig.PremiumServiceConfig Config { get { return PremiumServicesConfig.Instance.Configs[Name]; } }
        
        /// <summary>
        /// Active by default; durable services override this.
        /// </summary>
        public virtual bool Active { get { return true; } }
    }

}
