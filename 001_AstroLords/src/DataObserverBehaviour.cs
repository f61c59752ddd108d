/*
 * Fills child labels from the bound object, using each label's name as a template. Lower-cased
 * field, and optionally property, names found in the name are replaced by their values. "lbl" is
 * then removed, and the result becomes the label text.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class DataObserverBehaviour : BaseDataObserverBehaviour
{
	[SerializeField]
	private bool _isFindInProperties;

	[SerializeField]
	protected int _maxChars;
	
	private List<GameObject> _listenObjects;

	public override void Init ()
	{
		// The list is filled before base.Init, because registering the listener there can already
		// lead to DataHasChanged.
		_listenObjects = new List<GameObject>();

		_listenObjects.AddRange(GetAddedListeners(gameObject, Key));

		base.Init ();
	}
	
	public override void Dealloc ()
	{
		_listenObjects.Clear();
		_listenObjects = null;				

		base.Dealloc ();
	}

	protected override void DataHasChanged (string key, object data)
	{
		foreach (var listenObject in _listenObjects)
		{
			SetValueToListener(data, listenObject);
		}
	}

	protected override void SetValueToListener(object newValue, GameObject listener)
	{
		base.SetValueToListener(newValue, listener);

		if (newValue== null)
		{
			// Null data clears every label.
			NGUIUtils.setText(listener, string.Empty);
			return;
		}

		string fieldValue = listener.name.ToLower();
		if (_isFindInProperties)
		{
			// Properties are matched only when _isFindInProperties is set; fields are always
			// matched.
			fieldValue = ReplaceFieldValueByNames(fieldValue, ClassUtils.getPropertyNames(newValue), newValue);
		}

		fieldValue = ReplaceFieldValueByNames(fieldValue, ClassUtils.getFieldNames(newValue), newValue);

		// "lblName" with Name "Orion" becomes "lblOrion" and then "Orion". Values keep their own
		// case.
		fieldValue = fieldValue.Replace("lbl", string.Empty);
		// If no name matched, the label keeps its current text instead of showing its own name.
		if (listener.name.ToLower().Replace("lbl", string.Empty).Equals(fieldValue))
		{
			return;
		}

		if (_maxChars > 0)
		{
			// A positive _maxChars caps the text length; zero or less leaves it whole.
			fieldValue = StringUtils.cutStringByMaxChars(fieldValue, _maxChars, true);
		}

		NGUIUtils.setText (listener, fieldValue);
	}

	private string ReplaceFieldValueByNames(string fieldValue, string[] fieldNames, object newValue)
	{
		object objValue;
		foreach (string fieldName in fieldNames)
		{
			if (!fieldValue.Contains(fieldName.ToLower()))
			{
				continue;
			}
			
			objValue = ClassUtils.getValueByObjectAndFieldName(newValue, fieldName);
			if (objValue == null)
			{
				// A null value removes the name from the text.
				fieldValue = fieldValue.Replace(fieldName.ToLower(), string.Empty);
			}
			else
			{
				fieldValue = fieldValue.Replace(fieldName.ToLower(), ConvertValue(objValue));
			}
		}
		return fieldValue;
	}

	protected virtual GameObject[] GetAddedListeners(GameObject listener, string key)
	{
		return GameObjectUtils.childsContainsName(listener, "lbl", true);
	}

	protected virtual string ConvertValue(object objValue)
	{
		return objValue.ToString();
	}
}
