/*
 * Checks and applies resource costs for commands that report which resources they change. The base
 * is taken from the command when it names one, otherwise from the base currently shown. Before
 * sending, assertOnEnoughResources compares each cost against the stock on that base and raises an
 * alert keyed by resource type on the first shortfall. When the server answers, DoInvokeResult
 * subtracts each quantity from the base's stock, clamped so counts never drop below zero.
 */
using System.Collections.Generic;
using UnityEngine;

using Assets.Scripts.AstroLords.Config;
using AstroLords.Player;
using AstroLords.Base;


namespace AstroLords.Services
{

    public class ChangeResourcesResponder : Responder {
        public ChangeResourcesResponder() : base(null) {
        }

        static Dictionary<EntityType, string> _errorCodesMap = null;

        /// <summary>
        /// Commands that implement the on-base interface override the shown base. All others are
        /// charged to whatever base is on screen.
        /// </summary>
        static long getBaseIdBySource(IChangedResourcesCommand source) {
            long baseId = BaseView2.ShownBaseId;
            if (ClassUtils.isImplementInterface<IChangedResourcesOnBaseCommand>(source)) {
                baseId = (source as IChangedResourcesOnBaseCommand).getBaseId;
            }
            return baseId;
        }

        /// <summary>
        /// Returns true only when a shortfall was found and alerted, so callers stop on true. When
        /// an alien base is shown it returns false without checking anything. Example: 100 credits
        /// on the base and a cost of 120 gives -20, which raises the credits alert and returns
        /// true.
        /// </summary>
        public static bool assertOnEnoughResources(IChangedResourcesCommand source) {
            long baseId = getBaseIdBySource(source);
            if (AppGlobalVariables.getUIStrategy.isAlienBaseShowed) {
                return false;
            }
            IReadonlyBaseModel baseModel = PlayerModel.CurrPlayer.GetBaseModel(baseId);
            foreach (Domain.ResourceInfo resource in source.getChangedResources) {
                // A zero quantity cannot cause a shortfall, so it is skipped.
                if (resource.quantity == 0) {
                    continue;
                }
                if (AppUtils.entityCountByBase(baseModel.Id, resource.type) - resource.quantity < 0) {
                    assertNotEnoughResource(resource.type);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The map is built on the first call and reused afterwards. It covers six resource types.
        /// A type with no entry is logged as an error before the lookup.
        /// </summary>
        static string errorCodeByEntityType(EntityType type) {
            if (null == _errorCodesMap) {
                _errorCodesMap = new Dictionary<EntityType, string>();
                _errorCodesMap.Add(EntityType.Credits, AppGlobalConstants.ErrorCodes.NotEnoughCredits);
                _errorCodesMap.Add(EntityType.Deuterium, AppGlobalConstants.ErrorCodes.NotEnoughDeuterium);
                _errorCodesMap.Add(EntityType.Minibot, AppGlobalConstants.ErrorCodes.NotEnoughMinibots);
                _errorCodesMap.Add(EntityType.Tritium, AppGlobalConstants.ErrorCodes.NotEnoughTritium);
                _errorCodesMap.Add(EntityType.Spy, AppGlobalConstants.ErrorCodes.NotEnoughSpies);
                _errorCodesMap.Add(EntityType.Microchip, AppGlobalConstants.ErrorCodes.NotEnoughMicrochips);
            }
            if (!_errorCodesMap.ContainsKey(type)) {
                Debug.LogError("Not found error code for " + type);
            }
            return _errorCodesMap[type];
        }

        static void assertNotEnoughResource(EntityType type) {
            PopUpController.Instance.showAlertWithMessageKey(errorCodeByEntityType(type));
        }

        protected override void DoInvokeResult(Response response) {
            if (!ClassUtils.isImplementInterface<IChangedResourcesCommand>(response.command)) {
                Debug.LogWarning(response.command + " not implement " + typeof(IChangedResourcesCommand));
                return;
            }
            IChangedResourcesCommand command = response.command as IChangedResourcesCommand;
            long baseId = getBaseIdBySource(command);
            foreach (Domain.ResourceInfo resource in command.getChangedResources) {
                decrementEntityItemsAmount(baseId, resource);
            }
        }

        /// <summary>
        /// Example: 30 credits on the base and a change of 50 gives max(0, -20), so the base is set
        /// to 0.
        /// </summary>
        void decrementEntityItemsAmount(long baseId, Domain.ResourceInfo resource) {
            int amount = AppUtils.entityCountByBase(baseId, resource.type);
            amount = Mathf.Max(0, amount - resource.quantity);
            AppUtils.changeEntitiesCountOnBase(baseId, resource.type, amount);
        }
    }
}
