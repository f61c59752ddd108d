/*
 * Fills one display row of a description label, a current value, a future value and icons, in one
 * of three ways. TangleToBuffs formats a current and a future buff as signed addition and percent
 * text. TangleToBuilding shows the building's energy or worker consumption now and after the next
 * upgrade, and TangleToStartProduction shows a product order and its amount. TangleToBuilding also
 * stores the building and the future consumption, and Update uses them each frame to colour the
 * future value white or red against the shown base's free energy or workers. The two serialized
 * flags choose which consumption a row tracks.
 */
namespace Base.GUI
{
    using Assets.Scripts.Base;
    using Assets.Scripts.Datatypes;
    using Assets.Scripts.GUI;
    using AstroLords.Base.Buildings;
    using AstroLords.Buffs;
    using AstroLords.Player;
    using UnityEngine;

    public class BuffUIPanel : MonoBehaviour
    {
        /// <summary>
        /// Next-upgrade consumption cached by TangleToBuilding and compared against free capacity
        /// in Update.
        /// </summary>
        private int _futureEnergyConsumption;
        private int _futureWorkersConsumption;
        [SerializeField]
        private bool _isEnergyConsumption;
        [SerializeField]
        private bool _isWorkersConsumption;
        [SerializeField]
        private UISprite _currBuffIcon;
        [SerializeField]
        private UISprite _futureBuffIcon;
        [SerializeField]
        private UnityEngine.GameObject _currentBuffInfo;
        [SerializeField]
        private UILabel _currentValue;
        [SerializeField]
        private UILabel _description;
        [SerializeField]
        private UILabel _futureValue;
        /// <summary>
        /// Set only by TangleToBuilding; while it is null, Update does nothing.
        /// </summary>
        private Building _building;

        /// <summary>
        /// Hides the sprite when the atlas lookup yields an empty name, then sets it to its native
        /// pixel size and clamps its scale relative to a 24 by 24 box.
        /// </summary>
        private void SetBuffIcon(UISprite sprite, string predicate)
        {
            string buffPredicatePictureName = AtlasManager.GetBuffPredicatePictureName(predicate);
            sprite.gameObject.SetActive(buffPredicatePictureName != string.Empty);
            sprite.spriteName = buffPredicatePictureName;
            sprite.MakePixelPerfect();
            NGUIUtils.ClampSpriteScaleRelatively(sprite, 24f, 24f, false);
        }

        public void TangleToBuffs(BuffConfig inCurrentBuff, BuffConfig inFutureBuff)
        {
            // When both buffs are given, the future buff's title replaces the current one, and
            // only the future branch also reactivates the label.
            if ((inCurrentBuff != null) && (this._description != null))
            {
                this._description.text = AstroLordsLocalization.getFormat("predicate_{0}_title", new object[] { inCurrentBuff.FullPredicate });
            }
            if (inFutureBuff != null)
            {
                if (this._description != null)
                {
                    this._description.gameObject.SetActive(true);
                    this._description.text = AstroLordsLocalization.getFormat("predicate_{0}_title", new object[] { inFutureBuff.FullPredicate });
                }
            }
            string currentValueText = string.Empty;
            string futureValueText = string.Empty;
            if (inCurrentBuff != null)
            {
                // Each term is shown only when nonzero, since float.Epsilon is the smallest
                // positive float. For Addition 5 and Multiplier 0.1 the text is "+5 +10%", and for
                // Addition 0 and Multiplier 0.1 it is " +10%" with a leading space. Negative
                // values carry their own minus sign and get no plus.
                if (Mathf.Abs(inCurrentBuff.Addition) > float.Epsilon)
                {
                    if (inCurrentBuff.Addition > 0f)
                    {
                        currentValueText = "+";
                    }
                    currentValueText = currentValueText + inCurrentBuff.Addition;
                }
                if (Mathf.Abs(inCurrentBuff.Multiplier) > float.Epsilon)
                {
                    currentValueText = currentValueText + " ";
                    if (inCurrentBuff.Multiplier > 0f)
                    {
                        currentValueText = currentValueText + "+";
                    }
                    currentValueText = currentValueText + (inCurrentBuff.Multiplier * 100f) + "%";
                }
                if (this._currBuffIcon != null)
                {
                    this.SetBuffIcon(this._currBuffIcon, inCurrentBuff.FullPredicate);
                }
            }
            else if (this._currentBuffInfo != null)
            {
                this._currentBuffInfo.SetActive(false);
            }
            if (inFutureBuff != null)
            {
                if (Mathf.Abs(inFutureBuff.Addition) > float.Epsilon)
                {
                    if (inFutureBuff.Addition > 0f)
                    {
                        futureValueText = "+";
                    }
                    futureValueText = futureValueText + inFutureBuff.Addition;
                }
                if (Mathf.Abs(inFutureBuff.Multiplier) > float.Epsilon)
                {
                    futureValueText = futureValueText + " ";
                    if (inFutureBuff.Multiplier > 0f)
                    {
                        futureValueText = futureValueText + "+";
                    }
                    futureValueText = futureValueText + (inFutureBuff.Multiplier * 100f) + "%";
                }
                if ((this._futureBuffIcon != null) && (inFutureBuff != null))
                {
                    this.SetBuffIcon(this._futureBuffIcon, inFutureBuff.FullPredicate);
                }
            }
            // Both labels are always written, so a missing buff leaves its label empty.
            if (this._currentValue != null)
            {
                this._currentValue.text = currentValueText;
            }
            if (this._futureValue != null)
            {
                this._futureValue.text = futureValueText;
            }
        }

        /// <summary>
        /// Acts only for a row flagged for energy or workers and only with a non-null building. If
        /// both flags are set, the workers text overwrites the energy text, and in Update the
        /// workers colour is applied last.
        /// </summary>
        public void TangleToBuilding(Building inBuilding)
        {
            if ((this._isEnergyConsumption || this._isWorkersConsumption) && (inBuilding != null))
            {
                this._building = inBuilding;
                if (this._isEnergyConsumption)
                {
                    this._description.text = AstroLordsLocalization.getValue("CONSTRUCTION_ENERGY_CONSUMPTION");
                    this._currentValue.text = this._building.EnergyConsumptionWhenActive.ToString();
                    this._futureEnergyConsumption = this._building.GetNextConfig(ProcessType.UPGRADE).EnergyConsumption;
                    this._futureValue.text = this._futureEnergyConsumption.ToString();
                }
                if (this._isWorkersConsumption)
                {
                    this._description.text = AstroLordsLocalization.getValue("CONSTRUCTION_WORKERS_CONSUMPTION");
                    this._currentValue.text = this._building.WorkersConsumptionWhenActive.ToString();
                    this._futureWorkersConsumption = this._building.GetNextConfig(ProcessType.UPGRADE).WorkersConsumption;
                    this._futureValue.text = this._futureWorkersConsumption.ToString();
                }
                // The current value is hidden while the building's process is construction.
                this._currentValue.gameObject.SetActive(this._building.GetProcessType() != ProcessType.CONSTRUCTION);
            }
        }

        /// <summary>
        /// The current value is blanked and the ordered amount goes in the future column.
        /// </summary>
        public void TangleToStartProduction(EntityType productType, int amount)
        {
            if (this._description != null)
            {
                this._description.gameObject.SetActive(true);
                this._description.text = AstroLordsLocalization.getFormat("CONVEYER_ORDER_{0}", new object[] { Entity.EntityTypeToName(productType) });
            }
            if (this._currentValue != null)
            {
                this._currentValue.text = string.Empty;
            }
            if (this._futureValue != null)
            {
                this._futureValue.text = amount.ToString();
            }
        }

        private void Update()
        {
            if (this._building != null)
            {
                int energyConsumption = 0;
                int workersConsumption = 0;
                // During construction the building's own model consumption is added back to the
                // base's free amount before comparing. For example, 10 free energy plus 5 from the
                // building gives 15, which is above a future need of 12, so the value shows white.
                // With exactly 15 needed, the strict comparison turns it red.
                if (this._building.BuildingModel.CurrentProcessType == ProcessType.CONSTRUCTION)
                {
                    energyConsumption = this._building.BuildingModel.EnergyConsumption;
                    workersConsumption = this._building.BuildingModel.WorkerConsumption;
                }
                if (this._isEnergyConsumption)
                {
                    int freeEnergy = BaseView2.ShownBase.FreeEnergy + energyConsumption;
                    this._futureValue.color = (freeEnergy > this._futureEnergyConsumption) ? Color.white : Color.red;
                }
                if (this._isWorkersConsumption)
                {
                    int freeWorkers = BaseView2.ShownBase.FreeWorkers + workersConsumption;
                    this._futureValue.color = (freeWorkers > this._futureWorkersConsumption) ? Color.white : Color.red;
                }
            }
        }
    }
}
