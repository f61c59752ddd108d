/*
 * Wraps an icon combobox for picking a currency and keeps _selectedCurrency and the combobox index
 * in step. Init fills the list and picks the starting item, code changes the choice through
 * SelectedCurrency, and a GUI change is reported to eventReceiver by SendMessage. The
 * _changingSelectionProgramatically flag tells a GUI change apart from one pushed by code.
 */
using System;
using System.Collections.Generic;
using AstroLords.Shop;
using UnityEngine;

public class CurrencySelectionCombobox : MonoBehaviour
{
    public GameObject eventReceiver;
    public string eventReceiverFunctionName;

    private CurrencyType _selectedCurrency;
	private bool _inited;
	private List<CurrencyType> _availableCurrencies;

    [SerializeField] private PopupListWithIcons currencyCombobox;

    bool _changingSelectionProgramatically;

    public bool Inited { get { return _inited; } }

    public CurrencyType SelectedCurrency
    {
        get { return _selectedCurrency; }
        set
        {
            // Only a repeated value after initialization is skipped; the first assignment after
            // Init always applies because Init clears _inited.
            if (_selectedCurrency == value && _inited)
                return;

            _inited = true;
            _selectedCurrency = value;
            UpdateShownCurrency(false);
        }
    }

    public void Init(CurrencyType selectedCurrency, List<CurrencyType> availableCurrencies = null)
    {
		_inited = false;

        _availableCurrencies = availableCurrencies ?? new List<CurrencyType>() { CurrencyType.CREDITS, CurrencyType.DEUTERIUM, CurrencyType.TRITIUM };

        var itemNames = new List<string>();
        var itemIcons = new List<string>();
        for (int i = 0; i < _availableCurrencies.Count; i++)
        {
            itemNames.Add(GetLocalizedCurrencyName(_availableCurrencies[i]));
            itemIcons.Add(AtlasManager.GetCurrencyPicName(_availableCurrencies[i]));
        }

        int selectedInd = _availableCurrencies.IndexOf(selectedCurrency);
        if (selectedInd == -1)
            selectedInd = 0;

        currencyCombobox.SetItems(itemIcons, (List<string>)null, itemNames, (List<Func<string>>)null, selectedInd);

        _selectedCurrency = _availableCurrencies[selectedInd];
        UpdateShownCurrency(false);
    }

    private void UpdateShownCurrency(bool changedFromGUI)
    {
        if (!changedFromGUI)
        {
            // The flag stays set while the index is written, so OnSelectedCurrencyChangedFromGUI
            // returns early and does not notify eventReceiver.
            _changingSelectionProgramatically = true;
            currencyCombobox.SelectedInd = _availableCurrencies.IndexOf(_selectedCurrency);
            _changingSelectionProgramatically = false;
        }
    }

    void OnSelectedCurrencyChangedFromGUI()
    {
        if (_changingSelectionProgramatically)
            return;

        _selectedCurrency = _availableCurrencies[currencyCombobox.SelectedInd];
        UpdateShownCurrency(true);

        if (eventReceiver != null)
            eventReceiver.SendMessage(eventReceiverFunctionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }



    public static string GetLocalizedCurrencyName(CurrencyType currency)
    {
        switch (currency)
        {
            // Any currency without its own case falls back to the credit title.
            case CurrencyType.CREDITS:
            default:
                return AstroLordsLocalization.getValue("SHOP_CREDIT_TITLE");
            case CurrencyType.DEUTERIUM:
                return AstroLordsLocalization.getValue("SHOP_DEUTERIUM_TITLE");
            case CurrencyType.TRITIUM:
                return AstroLordsLocalization.getValue("SHOP_TRITIUM_TITLE");
        }
    }
}
