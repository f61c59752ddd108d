/*
 * Shows one shell property value. Show stores all of its arguments and asks
 * WeaponVisualizationConfig for the text; a null or empty result hides the whole object. OnClick
 * opens the property's buffables popup using the stored arguments, so it depends on Show having
 * run.
 */
using System.Collections.Generic;
using AstroLords.Buffs;
using UnityEngine;


public class ShellPropertyView : MonoBehaviour 
{
	[SerializeField] private UILabel _value;
	
	private WeaponVisualizationConfig.ShellProperty _property ;
	private EntityType _shell;
	private long _baseId;
	private long _lordOrStarbaseId;
	private bool _isStarbase;
	private long _playerId;
	/// <summary>
	/// The list reference is stored as given and reused by OnClick.
	/// </summary>
	private List<AstroLords.Buffs.Buff> _customBuffs;

	public void Show(EntityType shell, WeaponVisualizationConfig.ShellProperty property, long baseId, long lordOrStarbaseId, bool isStarbase, long playerId, List<AstroLords.Buffs.Buff> customBuffs)
	{
		_property = property;
		_shell = shell;
		_baseId = baseId;
		_lordOrStarbaseId = lordOrStarbaseId;
		_isStarbase = isStarbase;
		_playerId = playerId;
		_customBuffs = customBuffs;

		string valueStr = WeaponVisualizationConfig.GetWeaponProperty(_shell, _property, _baseId, _lordOrStarbaseId, _isStarbase, _playerId, _customBuffs);

		if (!string.IsNullOrEmpty(valueStr))
		{
			_value.text = valueStr;
			gameObject.SetActive(true);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

    public void OnClick()
    {
		WeaponVisualizationConfig.ShowPropertyBuffablesPopup(_shell, _property, _baseId, _lordOrStarbaseId, _isStarbase, _playerId, _customBuffs);
	}
}
