/*
 * Lists the shown player's buffs that match one or two filter predicates, grouped into
 * BuildingBuffView rows by descriptor, and shows a percent total. Init runs on every enable. It
 * destroys earlier rows and builds filter buffs from the predicate templates, with the shown base
 * index filled in. It then scans BaseView2.ShownPlayer's buffs, skipping any without a descriptor,
 * any that intersect neither filter, and any whose apply order does not match _lookInBuildings.
 * SpawnPanel adds each remaining buff's value to the row with an equal descriptor, or creates a
 * new row.
 */
using System.Collections.Generic;
using AstroLords.Base.Buildings;
using AstroLords.Buffs;
using AstroLords.Domain.Account;
using AstroLords.Player;
using UnityEngine;


namespace AstroLords.Buildings.View
{
    public class FilteredBuffsView: MonoBehaviour
    {
        /// <summary>
        /// Icon for buffs that match the first filter; the second icon is used only when the first
        /// filter does not match.
        /// </summary>
        [SerializeField] private string _entityPicForFirstPredicate;
        [SerializeField] private string _entityPicForSecondPredicate;
        [SerializeField] private BuildingBuffView _itemPrefab;
        [SerializeField] private UIGrid _itemsParent;
        [SerializeField] private UILabel _buffTotalLabel;
        /// <summary>
        /// When true only buffs with BuffApplyOrder.First are listed; when false only buffs with
        /// any other order.
        /// </summary>
        [SerializeField] private bool _lookInBuildings = true;
        /// <summary>
        /// A format template whose {0} is replaced by the shown base's Index; a template containing
        /// {0} becomes that text with, say, 2 in its place.
        /// </summary>
        [SerializeField] private string _filterPredicate = string.Empty;
        /// <summary>
        /// Leaving this empty turns the second filter off.
        /// </summary>
        [SerializeField] private string _filterPredicateSecond = string.Empty;

        private List<BuildingBuffView> _items = new List<BuildingBuffView>();

        void OnEnable()
    {
        Init();
    }


        public void Init()
        {
            // Rows from the previous enable are destroyed rather than reused.
            foreach (var item in _items)
            {
                GameObject.Destroy(item.gameObject);
            }
            _items.Clear();

            float buffTotalValueFirst = 0f;
            bool useSecondFilter = !string.IsNullOrEmpty(_filterPredicateSecond);
            // One empty macro dictionary is passed to both filter buffs.
            Dictionary<BuffConfig.MacrosPredicate, long> macroses = new Dictionary<BuffConfig.MacrosPredicate, long>();

            string filterPredicate = string.Format(_filterPredicate, BaseView2.ShownBase.Index);
            BuffConfig buffConfigFirst = new BuffConfig(filterPredicate);
            Buff filterBuffFirst = new Buff(buffConfigFirst, macroses, null);

            Buff filterBuffSecond = null;
            if (useSecondFilter)
            {
                string filterPredicateSecond = string.Format(_filterPredicateSecond, BaseView2.ShownBase.Index);
                BuffConfig buffConfigSecond = new BuffConfig(filterPredicateSecond);
                filterBuffSecond = new Buff(buffConfigSecond, macroses, null);
            }

            foreach (var buff in BaseView2.ShownPlayer.Buffs.GetBuffs())
            {
                if (buff.Descriptor == null)
                {
                    continue;
                }
                // A buff can match both filters; it is still listed once and gets the first
                // filter's icon.
                bool appropriateForFirstFilter = buff.IntersectionExists(filterBuffFirst);
                bool appropriateForSecondFilter = useSecondFilter && buff.IntersectionExists(filterBuffSecond);
                if (!appropriateForFirstFilter && !appropriateForSecondFilter)
                {
                    continue;
                }
                // Keeps a buff only when whether its order is First agrees with _lookInBuildings.
                if ((buff.Config.Order == BuffApplyOrder.First) != _lookInBuildings)
                {
                    continue;
                }

                string entityTypePic = appropriateForFirstFilter ? _entityPicForFirstPredicate : _entityPicForSecondPredicate;
                // Every listed buff's value is added to this total, whichever filter matched it.
                buffTotalValueFirst += buff.Config.GetFloatBuffValue;
                string description = buff.Descriptor.localizedName;
                string value = buff.Config.GetBuffValue;

                // Applies only to the main building's row, and only when the first filter's config
                // is named RESEARCH_POINTS_GENERATION.
                if (buff.Descriptor.descriptorType == EntityType.MainBuilding && filterBuffFirst.Config.Name == "RESEARCH_POINTS_GENERATION")
                {

                    // Uses the base's science generation clone in custom-buffs-only mode, feeds it
                    // the main building's current-level buffs with macros solved, shows its Value,
                    // and destroys the clone afterwards.
                    BuffableInt buffableInt = BaseView2.ShownBase.ScienceGenerationBuffClone;
                    buffableInt.SetUseOnlyCustomBuffs(true);

                    value = GetScienceBuffsSummingText();


                    List<Buff> mbBuffs = new List<Buff>();
                    IReadonlyBuildingModel mbModel = BaseView2.ShownBase.GetBuildingByType(EntityType.MainBuilding);
                    BaseLogic.BuildingLevelConfig slOld = mbModel.CurrLevelConfig;
                    foreach (BuffConfig config in slOld.GetBuffConfigsCopy())
                    {
                        mbBuffs.Add(BuildingModel.SolveMacrosForBuilding(mbModel, config));
                    }
                    buffableInt.AddCustomBuffs(mbBuffs);

                    value = buffableInt.Value.ToString();


                    buffableInt.Destroy();
                }


                SpawnPanel(buff.Descriptor, description, null, value, entityTypePic, null);
            }



            // Whichever of UIGrid and UITable sits on this object is flagged for reposition, and
            // so is _itemsParent.
            if (gameObject.GetComponent<UIGrid>() != null)
            {
                gameObject.GetComponent<UIGrid>().repositionNow = true;
            }
            if (gameObject.GetComponent<UITable>() != null)
            {
                gameObject.GetComponent<UITable>().repositionNow = true;
            }

            if (_buffTotalLabel != null)
            {
                // A total of 12.5 is shown as "12.5%".
                _buffTotalLabel.text = string.Format("{0}%", buffTotalValueFirst);
            }

            if (_itemsParent != null)
            {
                _itemsParent.repositionNow = true;
            }
        }

        /// <summary>
        /// Builds the summary for the shown base's research point generation; this predicate uses
        /// ShownBaseId, not the Index used by the filters.
        /// </summary>
        public static string GetScienceBuffsSummingText()
        {
            return GetBuffsSummingText(string.Format("/BASE_ID/{0}/RESEARCH_POINTS_GENERATION", BaseView2.ShownBaseId));
        }

        /// <summary>
        /// Makes a probe buff for the predicate and asks the player's buffs for its addition and
        /// multiplier sums. Each nonzero sum is appended: additions 5 and multipliers 10 give
        /// "+5+10%", and both zero give an empty string.
        /// </summary>
        private static string GetBuffsSummingText(string FullPredicate)
        {
            Buff tempBuff = new Buff(new BuffConfig(FullPredicate), new Dictionary<BuffConfig.MacrosPredicate, long>(), null);

            float multiplierSumm = BaseView2.ShownPlayer.Buffs.GetMultipliersSumm(tempBuff);

            float additionSumm = BaseView2.ShownPlayer.Buffs.GetAdditionsSumm(tempBuff);

            string onesLabel = string.Empty;

            if (additionSumm != 0)
            {
                onesLabel += string.Format("+{0}", additionSumm);
            }
            if (multiplierSumm != 0)
            {
                onesLabel += string.Format("+{0}%", multiplierSumm);
            }

            return onesLabel;
        }




        /// <summary>
        /// A buff whose descriptor equals an existing row's descriptor becomes another value slot
        /// in that row. Otherwise a new row is created under this object, not under _itemsParent,
        /// with its local position and scale reset.
        /// </summary>
        public void SpawnPanel(BuffableDescriptor descriptor, string description, string orderValue, string productionValue, string displayedEntityType, UIAtlas atlas)
        {
            foreach (BuildingBuffView item in _items)
            {
                var itemTemp = item.GetComponent<BuildingBuffView>();
                if (itemTemp.Descriptor.Equals(descriptor))
                {
                    itemTemp.AddBuffInfo(descriptor, productionValue, displayedEntityType, atlas);
                    return;
                }
            }

            GameObject g = NGUITools.AddChild(gameObject, _itemPrefab.gameObject);
            var buffInfoPanel = g.GetComponent<BuildingBuffView>();
            buffInfoPanel.Show(descriptor, description, orderValue, productionValue, displayedEntityType, atlas);	
            g.transform.parent = transform;
            g.transform.localPosition = Vector3.zero;
            g.transform.localScale = Vector3.one;
            _items.Add(buffInfoPanel);
        }
    }
}
