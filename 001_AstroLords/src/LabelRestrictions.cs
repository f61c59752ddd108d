/*
 * Observes a string value for the UILabel on the same object, found in Start. maxLength and
 * endsWithThreeDots are inspector settings, and changes go only to the base handler.
 */
using UnityEngine;
using AstroLords.Observers;

public sealed class LabelRestrictions : BaseDataTypeObserverBehaviour<string>
{
	[SerializeField] private int maxLength;
	[SerializeField] private bool endsWithThreeDots;
	
	private UILabel _label;
	
	void Start ()
	{
		_label = this.gameObject.GetComponent<UILabel>();
	}

	protected override void DataHasChanged (string key, string data)
	{
		base.DataHasChanged(key, data);
	}
}
