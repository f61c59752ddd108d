/*
 * Links a UISlider, whose value runs from 0 to 1, with a numeric value in both directions. Without
 * a source path or reference, the data is the slider value itself. Otherwise the slider shows the
 * data divided by a maximum read from the reference's data. Moving the slider writes the value
 * back into the reference's data at this observer's Key, then raises its change. Listeners are
 * removed while the slider is set from data, so that update is not sent back.
 */
using System;
using UnityEngine;

public class SliderDataObserverBehaviour : BaseDataObserverBehaviour
{
    [SerializeField] private BaseObserverBehaviour _dataReference;
    [SerializeField] private string _sourceDataEventName;

    private UISlider _slider;

    [SerializeField]
    private bool _dataIsLong = false;

    private UISlider slider
    {
        get
        {
            // The UISlider is looked up lazily and kept.
            _slider = null == _slider ? GetComponent<UISlider>() : _slider;
            return _slider;
        }
    }

    public override void OnEnable()
    {
        addSliderListeners();
        base.OnEnable();
    }

    public override void OnDisable()
    {  
        removeSliderListeners();
        base.OnDisable();
    }

    private void addSliderListeners()
    {
        slider.onValueChange += onSliderValueChange;
    }

    private void removeSliderListeners()
    {
        slider.onValueChange -= onSliderValueChange;
    }

    protected override void DataHasChanged(string key, object data)
    {
        // removeSliderListeners goes through the slider property, so _slider is resolved when it
        // is used below.
        removeSliderListeners();

        //если не установлено отдельное поле, с которым сравнивается значение
        if (string.IsNullOrEmpty(_sourceDataEventName) || null == _dataReference)
        {
            _slider.sliderValue = Convert.ToSingle(data);
            addSliderListeners();
            base.DataHasChanged(key, data);
            return;
        }

        var maxValue = Convert.ToSingle(sourceData);
        // For example, a maximum of 200 and data of 50 gives 0.25. A maximum of 0 gives 0 instead
        // of dividing.
        _slider.sliderValue = maxValue == 0 ? 0 : Convert.ToSingle(data) / maxValue;

        addSliderListeners();
        base.DataHasChanged(key, data);
    }

    /// <summary>
    /// The maximum is read at _sourceDataEventName as long or int, depending on _dataIsLong. Null
    /// reference data gives 0, and a failed read is logged and gives 0.
    /// </summary>
    private long sourceData
    {
        get
        {
            string keysMask = _sourceDataEventName.StartsWith(".") ? StringUtils.removeFirstStringBySeparator(_sourceDataEventName, ".") : _sourceDataEventName;

            try
            {
                if (_dataIsLong)
                {
                    return _dataReference.Data == null ? 0 : ClassUtils.getValueByKeys<long>(_dataReference.Data, keysMask);
                }
               
                return _dataReference.Data == null ? 0 : ClassUtils.getValueByKeys<int>(_dataReference.Data, keysMask);
            }
            catch (Exception e)
            {
                Debug.LogException(e, gameObject);
            }

            return 0;
        }
    }

	private void onSliderValueChange(float val)
	{  
        if (null == _dataReference || _dataReference.Data == null)
        {
			return;
        }

        string keysMask = Key.StartsWith(".") ? StringUtils.removeFirstStringBySeparator(Key, ".") : Key;

        // Without a source path, the raw 0..1 float is stored. With one, the value is scaled and
        // rounded, so 0.25 with a maximum of 200 gives 50.
        object result = string.IsNullOrEmpty(_sourceDataEventName) ? (object)val : Mathf.RoundToInt(val * sourceData);

        try
        {
            // A failed write is logged, and DataChanged is still raised afterwards.
            ClassUtils.setValueByKeys(_dataReference.Data, keysMask, result);
        }
        catch (Exception e)
        {
            Debug.LogException(e, gameObject);
        }

        _dataReference.DataChanged(_dataReference.Key, _dataReference.Data);
	}
}
