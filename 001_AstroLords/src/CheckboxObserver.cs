/*
 * Mirrors an observed boolean onto a UICheckbox, taking the checkbox from the same GameObject when
 * none is assigned in the inspector.
 */
using UnityEngine;
using AstroLords.Observers;

public class CheckboxObserver : BaseDataTypeObserverBehaviour<bool>
{
    [SerializeField]
    private UICheckbox _gameObject;
	
	public override void Init ()
	{
		base.Init();
		
		if(null == this._gameObject)
		{
			this._gameObject = gameObject.GetComponent<UICheckbox>();
		}
	}
	
	protected override void DataHasChanged (string key, bool data)
	{
		base.DataHasChanged(key, data);
		this._gameObject.isChecked = data;
	}
}
