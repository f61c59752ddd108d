/*
 * Tracks premium services in a dictionary keyed by service type, or by type plus base id for
 * per-base services. It answers whether a service is bought or active by comparing the stored end
 * date with AppGlobalVariables.ServerTick. enableLocalService and disableLocalService change the
 * stored enabled flag locally, send the matching command, and from the command responses raise
 * OnEnableLocalPremiumService or OnDisableLocalPremiumService with the entry read back from the
 * dictionary.
 */
using System;
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Commands;
using AstroLords.Commands.Premium;
using Astrolords.Protocol;
using Assets.Scripts.AstroLords.Config;
using AstroLords.UI.Premium;
using Astrolords.Datatypes;
using UnityEngine;
using AstroLords.Domain.Premium;

namespace AstroLords.Services
{
    [Obsolete]
    public class PremiumServiceOld : BaseService<PremiumServiceOld>
    {
        public static Action<PremiumPopUpData> OnBuyPremiumService;
        public static Action<LocalPremiumServiceInfo> OnEnableLocalPremiumService;
        public static Action<LocalPremiumServiceInfo> OnDisableLocalPremiumService;
        public static Action OnLoadPremiumServices;

        
        /// <summary>
        /// Lookups build their keys with keyByType, so an entry is found only when its stored key
        /// matches that format.
        /// </summary>
        private readonly Dictionary<string, PremiumServiceInfo> _premiumServices = new Dictionary<string, PremiumServiceInfo>();
        
        public PremiumServiceOld()
        {
        }

        #region Overrided
        public override void Init()
        {
            base.Init();
        }

        public override void OnLogin()
        {
            base.OnLogin();
        }

        protected override void registerNotifications()
        {
            base.registerNotifications();
        }

        protected override void unregisterNotifications()
        {
            base.unregisterNotifications();
        }
        #endregion

        #region [ Public ]

        /// <summary>
        /// Active means present, enabled and ending after the server tick; a disabled entry reports
        /// end time 0 and is therefore inactive. Example: date 5000 and tick 4000 give true when
        /// enabled, and false once the entry is disabled.
        /// </summary>
        public bool isActivePremiumService(PremiumServiceType type)
        {
            if (!containsPremiumService(type))
                return false;
            
            long endTime = premiumServiceEndTime(type);
            return endTime != 0 && endTime > AppGlobalVariables.ServerTick;
        }

        /// <summary>
        /// Same check as isActivePremiumService, for the entry of one base id.
        /// </summary>
        public bool isActiveLocalPremiumService(PremiumServiceType type, int id)
        {
            if (!containsPremiumService(type, id))
                return false;
            
            long endTime = premiumServiceEndTime(type, id);
            return endTime != 0 && endTime > AppGlobalVariables.ServerTick;
        }

        /// <summary>
        /// Unlike the active checks, this ignores the enabled flag and compares only the stored
        /// date with the server tick, so a disabled service still counts as bought while its date
        /// lies ahead.
        /// </summary>
        public bool isBoughtLocalPremiumService(PremiumServiceType type, int id)
        {
            string key = keyByType(type, id);
            return _premiumServices.ContainsKey(key) && _premiumServices[key].date > AppGlobalVariables.ServerTick;
        }
        
        public void buyPremiumAccount(string premiumServiceName, string intervalName, int baseId, int generalId, bool autoprolong)
        {
            Debug.LogError("buyPremium service UI should be shown ");
        }

        public void buyAutoEspionageService(int days, int baseId, int quantity)
        {
            Debug.LogError("buyAutoEspionageService UI should be shown ");
        }

        public void buyAutoExplorationService(int days, int baseId, int quantity)
        {
            Debug.LogError("buyAutoExplorationService UI should be shown ");
        }

        /// <summary>
        /// Reads the entry with the dictionary indexer, so the key must already exist or a
        /// KeyNotFoundException is thrown. enabled is set locally before the server answers. Only
        /// AUTO_ESPIONAGE and AUTO_EXPLORATION send a command; for any other type the flag is still
        /// set, but nothing is sent and no event fires.
        /// </summary>
        public void enableLocalService(PremiumServiceType type, int baseId, int quantity)
        {
            PremiumServiceInfo service = _premiumServices[keyByType(type, baseId)];
            service.enabled = true;
		
            AsyncToken asyncToken = null;
            if (type == PremiumServiceType.AUTO_ESPIONAGE)
            {
                asyncToken = Command.ExecuteWithUIResponder(new PremiumServiceEnableAutoEspionageCommand(service.key, service.id, quantity), null);
            }

            if (type == PremiumServiceType.AUTO_EXPLORATION)
            {
                asyncToken = Command.ExecuteWithUIResponder(new PremiumServiceEnableAutoExplorationCommand(service.key, service.id, quantity), null);
            }

            if (asyncToken == null)
            {
                return;
            }

            // The response routes to onEnableLocalService, which raises the enable event.
            asyncToken.AddResponderWithCommand<PremiumEnableLocalService>(onEnableLocalService);
        }

        /// <summary>
        /// Returns false and changes nothing unless the service is active. Otherwise it clears
        /// enabled, sends PremiumServiceSwitchState through Command.Execute without a UI responder,
        /// and returns true at once without waiting for the reply. The default baseId of -1
        /// addresses the entry without a base id.
        /// </summary>
        public bool disableLocalService(PremiumServiceType type, int baseId = -1)
        {
            if (!isActiveLocalPremiumService(type, baseId))
            {
                return false;
            }
            
            PremiumServiceInfo service = _premiumServices[keyByType(type, baseId)];
            service.enabled = false;
            
            var switchStateCommand = new PremiumServiceSwitchState(type, service.id, baseId);
            Command.Execute(switchStateCommand).AddResponderWithCommand<PremiumServiceSwitchState>(onDisableLocalService);
            
            return true;
        }

        #endregion

        #region [ Private ]

        /// <summary>
        /// Ids of zero or below give the plain type name, so -1 and 0 both address the entry
        /// without a base id; a positive id, for example AUTO_ESPIONAGE with 12, gives
        /// "AUTO_ESPIONAGE_12".
        /// </summary>
        private String keyByType(PremiumServiceType type, int id = -1)
        {
            if (id <= 0)
            {
                return type.ToString();
            }

            return string.Format("{0}_{1}", type.ToString(), id);
        }

        /// <summary>
        /// Indexes the dictionary directly, so callers check containsPremiumService first; a
        /// disabled entry returns 0, which the active checks treat as not active.
        /// </summary>
        private long premiumServiceEndTime(PremiumServiceType type, int id = -1)
        {
            string key = keyByType(type, id);
            return _premiumServices[key].enabled ? _premiumServices[key].date : 0;
        }
        
        private bool containsPremiumService(PremiumServiceType type, int id = -1)
        {
            return _premiumServices.ContainsKey(keyByType(type, id));
        }

        #endregion

        private void onBuyPremiumAccount(BuyPremiumAccountCommandResponse response)
        {
            AppUtils.updateCash();

            if (OnBuyPremiumService != null)
            {
                OnBuyPremiumService(response.getCommand.premiumData);
            }
        }

        private void onGetPremiumServices(Response response)
        {
            _premiumServices.Clear();

            foreach (CommandData serviceData in response.data.GetArray("data"))
            {
                PremiumServiceInfo service;

                //LOCAL SERVICE
                if (serviceData.ContainsKey("baseId"))
                {
                    service = new LocalPremiumServiceInfo(serviceData); 
                }
                //COMMON SERVICE
                else
                {
                    service = new PremiumServiceInfo(serviceData);
                }

                if (_premiumServices.ContainsKey(service.key))
                {
                    Debug.LogWarning(string.Format("serviceInfo {0} already exist", service.key));
                    continue;
                }

                _premiumServices.Add(service.key, service);
            }

            if (OnLoadPremiumServices != null)
            {
                OnLoadPremiumServices();
            }
        }

        /// <summary>
        /// Finds the entry by the command's premiumType and baseId; the as cast yields null when
        /// that entry is not a LocalPremiumServiceInfo.
        /// </summary>
        private void onDisableLocalService(PremiumServiceSwitchState command)
        {
            if (OnDisableLocalPremiumService != null)
            {
                OnDisableLocalPremiumService(_premiumServices[keyByType(command.premiumType, command.baseId)] as LocalPremiumServiceInfo);
            }
        }

        /// <summary>
        /// Looks the entry up by command.key directly rather than through keyByType.
        /// </summary>
        private void onEnableLocalService(PremiumEnableLocalService command)
        {
            if (OnEnableLocalPremiumService != null)
            {
                OnEnableLocalPremiumService(_premiumServices[command.key] as LocalPremiumServiceInfo);
            }
        }

        private void onBuyLocalService(Response response)
        {
            LocalPremiumServiceInfo serviceInfo = new LocalPremiumServiceInfo(response.data.GetCommandData("data"));

            if (_premiumServices.ContainsKey(serviceInfo.key))
            {
                _premiumServices.Remove(serviceInfo.key);
            }

            _premiumServices.Add(serviceInfo.key, serviceInfo);

            if (OnEnableLocalPremiumService != null)
            {
                OnEnableLocalPremiumService(serviceInfo);
            }
        }

    }
}
