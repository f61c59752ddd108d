using System.Collections.Generic;
using AstroLords.Base.Buildings;
using AstroLords.Domain;
using AstroLords.Player;
using UnityEngine;

namespace AstroLords.Buildings.View
{
    /// <summary>
    /// The starbase's statistics tab: the buffs of the cards on the starbase, grouped by
    /// statistic.
    /// </summary>
    public class StarbaseStatisticView : MonoBehaviour
    {
        [SerializeField] private StarBaseStatList _statList;

        public void Init(IReadonlyStarbaseModel starbase)
        {
            var cards = starbase.CardsHolder;
            _statList.SetItemsInStatistics(StatInfo.generateStatInfoByBuffContainers(
                cards.GetOfficers(), cards.GetArtifacts(), cards.GetImproves(), new List<SkillInfo>()));
        }

        /// <summary>
        /// Health and attack power of the shown base's starbase, with the buffs of the base's
        /// buildings on them.
        /// </summary>
        public static void GetStarbaseInitialParamsWithBuildingBuffs(out int bonusHealth, out int bonusAttackPower)
        {
            IReadonlyStarbaseModel starbase = BaseView2.ShownBase.Starbase;
            bonusHealth = starbase.HealthLimit;
            bonusAttackPower = starbase.WeaponLimit;
        }
    }
}
