/*
 * Two-way binding for a UIInput. Incoming data is formatted into the input's label. On submit, or
 * when focus is lost, the text is parsed as an int or float, depending on the validator, and
 * written into _dataReference.Data along the path given by Key. Change notice then goes straight
 * to the reference when it receives from its parent, and otherwise through DataBindingController
 * for its model. Validators other than Integer and Float leave the data unchanged.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(UIInput))]
[RequireComponent(typeof(UIInputValidator))]
public class InputDataObserverBehaviour : BaseDataObserverBehaviour
{
    [SerializeField]
    BaseObserverBehaviour _dataReference;
    [SerializeField]
    string _format;

    UIInput _input;
    UIInputValidator _inputValidator;

    UIInput input
    {
        get
        {
            // Lazy lookup. Reading input also caches the validator, which onSubmit reads directly
            // and which the OnEnable listener setup has therefore already filled.
            _input = (null == _input) ? GetComponent<UIInput>() : _input;
            _inputValidator = (null == _inputValidator) ? GetComponent<UIInputValidator>() : _inputValidator;
            return _input;
        }
    }

    public override void OnEnable()
    {
        addInputListeners();
        base.OnEnable();
    }

    public override void OnDisable()
    {
        removeInputListeners();
        base.OnDisable();
    }

    protected override void DataHasChanged(string key, object data)
    {
        input.label.text = ConvertValue(data);
        base.DataHasChanged(key, data);
    }

    string ConvertValue(object objValue)
    {
        if (objValue == null)
            return string.Empty;
        string convertedVal = string.IsNullOrEmpty(_format) ? objValue.ToString() : string.Format(AstroLordsLocalization.insertFormattedText(_format), objValue);
        return convertedVal;
    }

    void addInputListeners()
    {
        input.onSubmit += onSubmit;
    }

    private void removeInputListeners()
    {
        input.onSubmit -= onSubmit;
    }

    /// <summary>
    /// Losing focus counts as a submit of the label's current text.
    /// </summary>
    void OnSelect(bool isSelected)
    {
        if (isSelected)
            return;
        onSubmit(input.label.text);
    }

    void onSubmit(string text)
    {
        if (null == _dataReference || _dataReference.Data == null)
            return;

        if (_inputValidator.logic != UIInputValidator.Validation.Integer && _inputValidator.logic != UIInputValidator.Validation.Float)
            return;

        string key = Key.StartsWith(".") ? StringUtils.removeFirstStringBySeparator(Key, ".") : Key;
        object value = text;
        if(_inputValidator.logic == UIInputValidator.Validation.Integer)
        {
            int intValue = 0;
            // TryParse leaves 0 when parsing fails, so "abc" is written as 0. Parsing uses the
            // current culture.
            int.TryParse(text, out intValue);
            value = intValue;
        }
        else if(_inputValidator.logic == UIInputValidator.Validation.Float)
        {
            float floatValue = 0;
            float.TryParse(text, out floatValue);
            value = floatValue;
        }
        // A failed write is logged, and the change notice below still goes out.
        try
        {
            ClassUtils.setValueByKeys(_dataReference.Data, key, value);
        }
        catch (Exception e)
        {
            Debug.LogException(e, this.gameObject);
        }

        if (_dataReference.observerLinkType == ObserverLinkType.ReceiveFromParent)
        {
            _dataReference.DataChanged(_dataReference.Key, _dataReference.Data);
        }
        else
        {
            object model = DataBindingController.instance.modelByListener(_dataReference);
            DataBindingController.instance.notifyOnKeyChanged(model, _dataReference.Key);
        }
    }
}
