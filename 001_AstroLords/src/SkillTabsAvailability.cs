/*
 * Controls which of the three skill tabs of a general is open, based on whether the observed lord
 * is hungry. By default the weapon tab opens. A hungry lord forces the pilot tab open, and clicks
 * on the other tabs then raise an alert instead of switching.
 */
using AstroLords.Domain;
using AstroLords.UI;
using UnityEngine;

public class SkillTabsAvailability : DataObserverBehaviour
{
    private bool _isCurrentGeneralHungry = false;

    [SerializeField]
    private UITab _pilotTab;
    [SerializeField]
    private UITab _weaponTab;
    [SerializeField]
    private UITab _leadershipTab;

    void Awake()
    {
        _pilotTab.onClick += OnTabClick;
        _weaponTab.onClick += OnTabClick;
        _leadershipTab.onClick += OnTabClick;

        CloseAllTabs();
        _weaponTab.SetActive(true);
    }

    protected override void DataHasChanged(string key, object data)
    {
        if (data == null)
            return;

        // The hungry flag is updated for every new lord. A lord who is not hungry clears the flag
        // but keeps whichever tab is already open.
        _isCurrentGeneralHungry = (data as LordInfo).IsHungry;
        if (_isCurrentGeneralHungry)
        {
            CloseAllTabs();
            _pilotTab.SetActive(true);
        }
    }

    public void OnTabClick(UITab tab)
    {
        if (!_isCurrentGeneralHungry)
        {
            CloseAllTabs();
            tab.SetActive(true);
        }
        else if (tab != _pilotTab)
        {
            PopUpController.Instance.showAlertWithMessageKey("GENERAL_ISHUNGRY");
        }
    }

    private void CloseAllTabs()
    {
        _weaponTab.SetActive(false);
        _leadershipTab.SetActive(false);
        _pilotTab.SetActive(false);
    }
}
