using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Component for controls with multi tabs (same as Opera Turbo settings window, or Google Map settings window...)
/// Plays active panel.
/// +Plays specified list of sprites depending on active panel.
/// Panels shold be a list of objects with components, that we want to Enable/Disable. Only one panel is active in it's certain time.
/// !!!! Has problems with widgets. If an item that uses the widget, is hidden, the Widget disappears. (SetActive(false)) It recives new depth and renders like new widget.
/// </summary>
[Obsolete]
public class UITabControl : MonoBehaviour
{
    /// <summary>
    /// Links one object to several panels: ObjToEnable is active only while one of OnPanelsVisible
    /// is the active panel.
    /// </summary>
    [System.Serializable]
    public class VisibleOnMultiPanels
    {
        public List<GameObject> OnPanelsVisible;
        public GameObject ObjToEnable;
    }

    #region UNITY_INSPECTOR_FIELDS

    [SerializeField]
    private List<GameObject> _panels;

    [SerializeField]
    private List<VisibleOnMultiPanels> _multiPanels;

    /// <summary>
    /// Buttons pair with _panels by index. Button i opens panel i.
    /// </summary>
    [SerializeField]
    private List<UIEventListener> _tab_buttons;

    private GameObject _lastActivePanel;

    [SerializeField]
    private List<GameObject> _activeSprites;

    [SerializeField]
    private TabToggleColor _tabColorsHelper;

    [SerializeField]
    private bool _resetPanelOnEnable = true;
    #endregion

    // Use this for initialization
    void Start()
    {
        foreach (UIEventListener btnListener in _tab_buttons)
        {
            if (btnListener != null)
            {
                btnListener.onClick += OnTabBtnClick;
            }
        }

        ResetActivePanel();
    }

    private void ResetActivePanel()
    {
        // Needs at least one panel. The first panel is the default.
        SetActivePanel(_panels[0]);
    }

    public void SetActiveTab(int tabInd)
    {
        this.SetActivePanel(_panels[tabInd]);
    }

    void OnEnable()
    {
        if (_resetPanelOnEnable)
        {
            ResetActivePanel();
        }
        else
        {
            // If no panel was shown yet, _lastActivePanel is null. Every panel is then hidden and
            // the sprite index becomes -1.
            SetActivePanel(_lastActivePanel);
        }
    }

    void OnDisable()
    {
        if (_lastActivePanel == null)
        {
            return;
        }

        // Only the last panel is hidden, so it is off when the control is enabled again and
        // SetActivePanel turns it back on.
        _lastActivePanel.SetActive(false);
    }

    public void OnTabBtnClick(GameObject sender)
    {
        // LastIndexOf is used, so if one listener appears twice, the later position decides the
        // panel.
        GameObject panelToShow = _panels[_tab_buttons.LastIndexOf(sender.GetComponent<UIEventListener>())];
        SetActivePanel(panelToShow);
    }

    private void SetActiveSprite(int index)
    {
        if (_activeSprites != null)
        {
            for (int i = 0; i < _activeSprites.Count; i++)
            {
                // An index of -1 hides every sprite.
                _activeSprites[i].SetActive(i == index);
            }
        }
    }

    private void SetActivePanel(GameObject activePanel)
    {
        foreach (GameObject panelToEnable in _panels)
        {
            // Exactly one panel stays active, or none when activePanel is not in the list.
            panelToEnable.SetActive(activePanel == panelToEnable);
        }
        _lastActivePanel = activePanel;

        int ind = _panels.IndexOf(activePanel);
        SetActiveSprite(ind);

        if (_tabColorsHelper != null)
        {
            _tabColorsHelper.SetSelectedInd(ind);
        }

        if (_multiPanels != null)
        {
            foreach (VisibleOnMultiPanels mobj in _multiPanels)
            {
                bool enable = mobj.OnPanelsVisible.Contains(activePanel);
                mobj.ObjToEnable.SetActive(enable);
            }
        }
    }

    public int SelectedTabInd
    {
        get
        {
            // Returns -1 before any panel has been shown.
            return _panels.IndexOf(_lastActivePanel);
        }
    }

}
