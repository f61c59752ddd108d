/*
 * Adds mined minerals to a base at most once per UpdateInterval of server ticks. It turns an
 * hourly income into a per-update share, accumulates fractions in the base and credits whole
 * units.
 */
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

namespace AstroLords.Base {
    class MineralsIncomeController
    {
        private const long UpdateInterval = 1000;//ms

        public MineralsIncomeController() {}

        public static void Update(BaseModel2 baseModel) {
            if (baseModel.PrevMineralsIncomeUpdate + UpdateInterval > AppGlobalVariables.ServerTick) {
              return;
            }
            int storageCapacity = baseModel.GetStorageCapacity(EntityCategory.Resource);
            // Example: 7200 per hour adds 2 per update and 1800 per hour adds 0.5; a full resource
            // storage makes the income 0.
            float income = baseModel.MineralsIncomePerHour / 3600f;
            if (baseModel.EntitiesCountOnBase(EntityType.Minerals) >= storageCapacity) {
                income = 0;
            }

            baseModel.UpdateMineralsIncomeProgress(income);

            // The test is strictly greater than 1, so an accumulated 1.0 waits for a later update;
            // only the integer part is credited.
            if (baseModel.MineralsIncomeFractional > 1f) {
                int whole = (int)baseModel.MineralsIncomeFractional;
                baseModel.OnMineralsMined(whole);
            }
        }
    }
}
