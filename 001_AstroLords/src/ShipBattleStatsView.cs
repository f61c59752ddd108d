/*
 * Writes a ship's battle stats into labels, one label per stat.
 */
using UnityEngine;

using AstroLords.Domain;

public class ShipBattleStatsView : MonoBehaviour
{
    [SerializeField] private UILabel _healthLimit;
    [SerializeField] private UILabel _healthOverLimit;
    [SerializeField] private UILabel _weaponLimit;
    [SerializeField] private UILabel _energy;
    [SerializeField] private UILabel _energyRestoringSpeed;
    [SerializeField] private UILabel _shield;
    [SerializeField] private UILabel _resistance;
    [SerializeField] private UILabel _shieldResistance;
    [SerializeField] private UILabel _ramDamage;
    [SerializeField] private UILabel _droneLimit;

    public void Show(ShipInfo shipInfo)
    {
        // Stats are read through ShipModel, so shipInfo is expected to be a ShipModel instance.
        ShipModel shipModel = shipInfo as ShipModel;
        _healthLimit.text = shipModel.minibotLimit.ToString();
        _healthOverLimit.text = shipModel.minibotOverlimit.ToString();
        _weaponLimit.text = shipModel.weaponLimit.ToString();
        _energy.text = shipModel.EnergyLimit.ToString();
        _energyRestoringSpeed.text = shipModel.EnergyRestoringSpeed.ToString();
        _shield.text = shipModel.Shield.ToString();
        // Resistances are shown as (1 - value) percent, rounded to one decimal: 0.85 shows as
        // "15%" and 0.333 as "66.7%".
        _resistance.text = string.Format("{0}%", System.Math.Round((1 - shipModel.Resistance) * 100, 1));
        _shieldResistance.text = string.Format("{0}%", System.Math.Round((1 - shipModel.ShieldResistance) * 100, 1));
        _ramDamage.text = shipModel.RamDamage.ToString();
        _droneLimit.text = shipModel.DroneLimit.ToString();
    }
}
