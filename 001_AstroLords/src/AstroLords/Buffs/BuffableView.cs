/*
 * Shows a buffable number and, when a details table is assigned, a step-by-step breakdown of how
 * its value is reached. Applied buffs are split by apply order into three groups. First-order
 * additions are summed onto the initial value, second-order multipliers are summed and applied as
 * (1 + sum), and third-order multipliers are then applied the same way to that result. Limits come
 * last. Each breakdown row is named with a zero-padded step counter, so that the row names sort in
 * the same order as the steps.
 */
using System.Collections.Generic;
using System.Linq;
using AstroLords.Buffs;
using AstroLords.Domain;
using AstroLords.Domain.Account;
using UnityEngine;

namespace AstroLords.Buffs {
    public class BuffableView : MonoBehaviour {
        [SerializeField] private string _buffPredicate;
        [SerializeField] private UILabel _title;
        [SerializeField] private UILabel _value;
        [SerializeField] private UISprite _appliedBuffsInfoView;

        private BuffableNumber _buffable;

        [SerializeField]
        private UITable _detailsTable;
        [SerializeField]
        private GameObject _initialValueParent;
        [SerializeField]
        private UILabel _initialValue;
        [SerializeField]
        private BuffView _additionViewPrefab;
        [SerializeField]
        private GameObject _sumValueParent;
        [SerializeField]
        private UILabel _sumValue;
        [SerializeField]
        private BuffView _multiplyViewPrefab;
        [SerializeField]
        private GameObject _totalIntermediateParent;
        [SerializeField]
        private UILabel _totalIntermediateValue;
        [SerializeField]
        private BuffView _multiplyOrder3ViewPrefab;
        [SerializeField]
        private GameObject _totalParent;
        [SerializeField]
        private UILabel _totalValue;
        [SerializeField]
        private BuffView _limitsView;
        [SerializeField]
        private GameObject _totalAfterLimitsParent;
        [SerializeField]
        private UILabel _totalAfterLimitsValue;
        
        
        
        
        private List<BuffView> _shownAdditionViews = new List<BuffView>();
        private List<BuffView> _shownMultiplyViews = new List<BuffView>();
        private List<BuffView> _shownMultiplyOrder3Views = new List<BuffView>();


        /// <summary>
        /// Show must be called before ShowDetails or DestroyBuffable have anything to work with,
        /// since it stores the number they read.
        /// </summary>
        public void Show(BuffableNumber buffable, string title) {
            _buffable = buffable;
            if (_value != null) {
                _value.text = buffable.LongValue.ToString();
            }
            // The marker is visible only when the long and float forms of the original value
            // differ.
            if (_appliedBuffsInfoView) {
                _appliedBuffsInfoView.gameObject.SetActive(buffable.OriginalLongValue != buffable.OriginalFloatValue);
            }
            if (_title != null) {
                _title.text = title;
            }
            ShowDetails();
        }

        /// <summary>
        /// Does nothing while no predicate has been serialized or set through SetBuffPredicate.
        /// </summary>
        public void OnBuffsClick() {
            if (!string.IsNullOrEmpty(_buffPredicate)) {
                BuffableInfoPopupView.Show(_buffPredicate);
            }
        }

        
        public void SetBuffPredicate(string predicate) {
            _buffPredicate = predicate;
        }

        /// <summary>
        /// Builds a two-line message: the localized basic-value title with the initial value, then
        /// the buffed-value title with the buffed value.
        /// </summary>
        public static void ShowInitialAndBuffedValue(string initial, string buffed) {
            PopUpController.Instance.showMessage(AstroLordsLocalization.getValue("BASIC_VALUE_TITLE") + " " + initial + "\n"
                + AstroLordsLocalization.getValue("BUFFED_VALUE_TITLE") + " " + buffed);
        }


        /// <summary>
        /// The row prefabs sit inside the table and are used as templates, so they are hidden at
        /// start.
        /// </summary>
        private void Awake() {
            if (_additionViewPrefab != null) {
                _additionViewPrefab.gameObject.SetActive(false);
            }
            if (_multiplyViewPrefab != null) {
                _multiplyViewPrefab.gameObject.SetActive(false);
            }
            if (_multiplyOrder3ViewPrefab != null) {
                _multiplyOrder3ViewPrefab.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Worked example: initial 100 with additions 20 and 30 gives a sum row of 150. Multipliers
        /// 0.1 and 0.2 give 150 × 1.3 = 195. A third-order 0.5 gives 195 × 1.5 = 292.5. The limits
        /// are then applied to that result.
        /// </summary>
        private void ShowDetails() {
            if (_detailsTable == null) {
                return;
            }
            // order is the step counter used in row names, for example "0001 Initial", and it goes
            // up once for every row that is shown.
            int order = 1;
            float initial = _buffable.OriginalFloatValue;
            _initialValue.text = string.Format("{0:f0}", initial);
            _initialValueParent.name = order.ToString("D4") + " Initial";
            order++;
            List<Buff> appliedBuffs = _buffable.CalcAppliedBuffs();
            List<Buff> addBuffsList = new List<Buff>();
            List<Buff> multBuffsList = new List<Buff>();
            List<Buff> mult3BuffsList = new List<Buff>();
            // A buff whose order matches none of the three cases is left out of both the breakdown
            // and the totals.
            foreach (var item in appliedBuffs) {
                switch (item.Config.Order) {
                    case BuffApplyOrder.First:
                    addBuffsList.Add(item);
                    break;
                    case BuffApplyOrder.Second:
                    multBuffsList.Add(item);
                    break;
                    case BuffApplyOrder.Third:
                    mult3BuffsList.Add(item);
                    break;
                }
            }
            AppUtils.AdjustViewsCount(_shownAdditionViews, _detailsTable.gameObject, _additionViewPrefab, addBuffsList.Count, true, order);
            float totalSum = 0;
            for (int i = 0; i < addBuffsList.Count; i++) {
                _shownAdditionViews[i].Show(addBuffsList[i].Config, addBuffsList[i].Descriptor);
                totalSum += addBuffsList[i].Config.Addition;
                order++;
            }
            // The sum row appears only when at least one addition exists. Otherwise resultAfterSum
            // simply equals the initial value.
            float resultAfterSum = initial + totalSum;
            if (addBuffsList.Count > 0) {
                _sumValueParent.SetActive(true);
                _sumValue.text = string.Format("{0:f0}", resultAfterSum);
                _sumValueParent.name = order.ToString("D4") + " SumValue";
                order++;
            } else {
                _sumValueParent.SetActive(false);
            }
            
            
            AppUtils.AdjustViewsCount(_shownMultiplyViews, _detailsTable.gameObject, _multiplyViewPrefab, multBuffsList.Count, true, order);
            float multValue = 0;
            for (int i = 0; i < multBuffsList.Count; i++) {
                _shownMultiplyViews[i].Show(multBuffsList[i].Config, multBuffsList[i].Descriptor);
                _shownMultiplyViews[i].name = order.ToString("D4") + " " + _multiplyViewPrefab.name;
                multValue += multBuffsList[i].Config.Multiplier;
                order++;
            }
            // Multipliers are added together before being applied, not chained: 0.1 and 0.2 give
            // ×1.3 rather than ×1.32. With no second-order buffs this is ×1.
            float resultAfterMult = resultAfterSum * (1 + multValue);
            // The intermediate row appears only when both multiplier stages exist. If only one
            // stage exists, the total row below shows that stage alone.
            if (multBuffsList.Count > 0 && mult3BuffsList.Count > 0) {
                _totalIntermediateParent.SetActive(true);
                _totalIntermediateValue.text = GetSummingText(resultAfterSum, multValue, resultAfterMult);
                _totalIntermediateParent.name = order.ToString("D4") + " MultiplyValue";
                order++;
            } else {
                _totalIntermediateParent.SetActive(false);
            }
            
            
            
            AppUtils.AdjustViewsCount(_shownMultiplyOrder3Views, _detailsTable.gameObject, _multiplyOrder3ViewPrefab, mult3BuffsList.Count, true, order);
            float mult3 = 0;
            for (int i = 0; i < mult3BuffsList.Count; i++) {
                _shownMultiplyOrder3Views[i].Show(mult3BuffsList[i].Config, mult3BuffsList[i].Descriptor);
                mult3 += mult3BuffsList[i].Config.Multiplier;
                order++;
            }
            float resultAfterMult3;
            // When only second-order buffs exist, the total row shows resultAfterSum with
            // multValue. When third-order buffs exist, it shows resultAfterMult with mult3. With
            // neither, no total row appears and the value carries through unchanged.
            if (mult3BuffsList.Count > 0 ||  multBuffsList.Count > 0) {
                _totalParent.SetActive(true);
                float resultValueBeforeMult;
                float resultMultValue;
                if (mult3BuffsList.Count > 0) {
                    resultValueBeforeMult = resultAfterMult;
                    resultMultValue = mult3;
                    resultAfterMult3 = resultAfterMult * (1 + mult3);
                } else {
                    resultValueBeforeMult = resultAfterSum;
                    resultMultValue = multValue;
                    resultAfterMult3 = resultAfterMult;
                }
                _totalValue.text = GetSummingText(resultValueBeforeMult, resultMultValue, resultAfterMult3);
                _totalParent.name = order.ToString("D4") + " MultiplyValue";
                order++;
            } else {
                _totalParent.SetActive(false);
                resultAfterMult3 = resultAfterMult;
            }

            BuffConfig limitConfig = BuffsController.GetShownLimitsForBuffable(_buffable);
            // The limits rows appear only if the shown limits config has at least one absolute or
            // relative bound.
            if (!limitConfig.HasAbsoluteMaximum && !limitConfig.HasAbsoluteMinimum && !limitConfig.HasRelativeMaximum 
                    && !limitConfig.HasRelativeMinimum) {
                _limitsView.gameObject.SetActive(false);
                _totalAfterLimitsParent.gameObject.SetActive(false);
            } else {
                _limitsView.gameObject.SetActive(true);
                _limitsView.Show(limitConfig, new LimitDescriptor());
                _limitsView.name = order.ToString("D4") + " limitsView";
                order++;
                _totalAfterLimitsParent.gameObject.SetActive(true);
                // The limit is applied using both the original initial value and the fully
                // multiplied result, and the output is formatted with at most two decimals.
                _totalAfterLimitsValue.text = Buffable.ApplyBuffLimitFloat(initial, resultAfterMult3, limitConfig).ToString("#.##");
                _totalAfterLimitsParent.name = order.ToString("D4") + " TotalAfterLimits";
                order++;
            }
            _detailsTable.RepositionAfterSmallDelay();
        }

        /// <summary>
        /// Produces text such as "150 &lt;sign&gt; 30% = 195". The sign comes from
        /// StringUtils.signByValue, and the multiplier is shown as a whole percentage.
        /// </summary>
        private static string GetSummingText(float initial, float multiply, float res) {
            return string.Format("{0} {1} {2:f0}% = {3}", initial, StringUtils.signByValue(multiply), multiply * 100, res);
        }

        /// <summary>
        /// Clearing the reference after Destroy makes any later call a no-op.
        /// </summary>
        public void DestroyBuffable() {
            if (_buffable == null) {
                return;
            }
            _buffable.Destroy();
            _buffable = null;
        }
    }
}
