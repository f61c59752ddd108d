/*
 * Runs the sabotage pop-up. Show builds the data from the player's spies on the enemy base and
 * opens the pop-up. DataHasChanged preselects the base's current sabotage type. The four target
 * buttons route into UpdateSelection, which stores the type and highlights its entry. OnSendClick
 * closes the pop-up and asks DiplomacyService to create the sabotage with the stored type.
 */
using System;
using System.Collections.Generic;
using AstroLords.Domain.Diplomacy;
using AstroLords.Services;
using AstroLords.Domain.Missions;
using AstroLords.Configs;
using UnityEngine;

public class SabotagePopUpObserver : BaseRecursiveDataTypeObserverBehaviour<SabotagePopUpData>
{
    SabotageType _currentType;

    [SerializeField]
    List<GameObject> _selectionParents;

    /// <summary>
    /// Index i here must match index i of _selectionParents as set in the inspector, because
    /// UpdateSelection pairs them by position.
    /// </summary>
    List<SabotageType> _sabotageButtonTypes = new List<SabotageType>() { SabotageType.HABITAT, SabotageType.SHELL_PRODUCTION, SabotageType.STARBASE_REPAIR, SabotageType.MINERALS_PRODUCTION };
	
	public static void Show(WarBaseInfo baseModel) 
	{
		var spiesOnEnemyBase = DiplomacyService.instance.mySpiesOnEnemyBase(baseModel.id, baseModel.relationship.userName);
		PopUpController.Instance.showPopUpWithData("Diplomacy/SabotagePopup", new SabotagePopUpData(baseModel.relationship.userName, baseModel, spiesOnEnemyBase, baseModel.accessLevel));
	}

    public override void Init()
    {
        base.Init();
    }

    protected override void DataHasChanged(string key, SabotagePopUpData data)
    {
        base.DataHasChanged(key, data);
        SetValueToListener(data,gameObject);
        UpdateSelection(data.destinationBaseInfo.sabotageType);
    }

    public void OnSendClick()
    {
        PopUpController.Instance.closePopup();

        DiplomacyService.instance.CreateSabotage(this.GetData.userName, GetData.destinationBaseInfo.id, _currentType);

    }

    public void OnSabotageHabitatPressed()
    {
        OnSabotageTargetClick(SabotageType.HABITAT);
    }

    public void OnSabotageShellsPressed()
    {
        OnSabotageTargetClick(SabotageType.SHELL_PRODUCTION);
    }

    public void OnSabotageStarbaseRepairPressed()
    {
        OnSabotageTargetClick(SabotageType.STARBASE_REPAIR);
    }

    public void OnSabotageMineralsPressed()
    {
        OnSabotageTargetClick(SabotageType.MINERALS_PRODUCTION);
    }

    public void OnSabotageTargetClick(SabotageType type)
    {
        UpdateSelection(type);
    }

    public override void OnEnable()
    {
        // The last stored type is applied again before the base OnEnable. Until a selection is
        // made, _currentType holds the default value of SabotageType.
        UpdateSelection(this._currentType);
        base.OnEnable();
    }

    public void OnSabotageInfoClick(GameObject sender)
    {
        PopUpController.Instance.showMessage(AstroLordsLocalization.getValue("SABOTAGE_MECHANIC_TIP"));
    }

    private void UpdateSelection(SabotageType selectedType)
    {
        this._currentType = selectedType;
        // The bound is the smaller of the two counts, so lists of different lengths don't index
        // out of range. Extra entries are left untouched.
        for (int i = 0; i < Mathf.Min( _sabotageButtonTypes.Count, _selectionParents.Count); i++)
        {
            _selectionParents[i].SetActive(_sabotageButtonTypes[i] == selectedType);
        }
    }
}
