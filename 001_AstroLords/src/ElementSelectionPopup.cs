/*
 * Shows a popup listing selectable elements (icons, names or arbitrary values) and reports the
 * chosen one by index, by value, or both. The static Show helpers open a named popup through
 * PopUpController and call Init. Init stores the callbacks, fills the item views and marks the
 * selected one. It then either centers a short list or resets the scroll panel for a long one.
 * OnItemClick closes the popup before calling back with the clicked item's position in
 * _shownItems.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Domain.Diplomacy;
using UnityEngine;

public class ElementSelectionPopup : MonoBehaviour
{
	[SerializeField]
    private int _maxItemsToCenter = 8;
    [SerializeField]
    private ElementSelectionPopupItem _prefab;
    [SerializeField]
    private UIDraggablePanel _panel;
    [SerializeField]
    private UIGrid _itemsParent;
    [SerializeField]
    private UITable _itemsParentTable;
    [SerializeField]
    private CenterGameObject _centeringItems;
    [SerializeField]
    private List<ElementSelectionPopupItem> _shownItems = new List<ElementSelectionPopupItem>();
    [SerializeField]
    private bool _predefinedShownItems;
    [SerializeField]
    private GameObject _closeParent;

    private bool _cancelleable;
    private Action<int> _onResponse;
    private Action<object> _onResponseWithValues;
    private List<object> _values;

    /// <summary>
    /// The grid is used when one is assigned; otherwise the table is used.
    /// </summary>
    private IRepositionable Repositionable
    {
        get { return _itemsParent == null ? (IRepositionable)_itemsParentTable : _itemsParent; }
    }

    #region Static Methods

    public static void Show(List<string> icons, List<string> secondaryIcons, List<string> names, List<Func<string>> secondaryNames, List<object> values, int selectedInd, Action<int> onResponse, bool cancelleable, string atlasName)
    {
        Show("General/ChooseElementPopup", icons, secondaryIcons, names, secondaryNames, values, selectedInd, onResponse, null, cancelleable, atlasName);
    }
    
    /// <summary>
    /// Only values are passed, so the item count comes from the number of bases.
    /// </summary>
    public static void ShowAsteroids(List<DiplomacyBaseInfo> bases, int selectedInd, Action<int> onResponse)
    {
        var values = new List<object>();
        foreach (var diplomacyBaseInfo in bases)
        {
            values.Add(diplomacyBaseInfo);
        }
        Show("General/ChooseAsteroidPopup", null, null, null, null, values, selectedInd, onResponse, null, true, AppGlobalVariables.MobileUI ? "MobileAtlas" : "MainGUIAtlas");
        // With exactly one base, an alert is shown on top of the popup.
        if (bases.Count == 1)
        {
            PopUpController.Instance.showAlertWithMessageKey("GAME_ASTEROIDS_PANEL_EMPTY_DESCRIPTION");    
        }
    }
    
    public static void ShowSmiles(Action<string> onResponse)
    {
        // Each value is an emoticon key string. No index callback is passed, so the chosen string
        // reaches the caller through the value callback.
        var values = new List<object>()
        {
            "emot1", "emot2", "emot3", "emot4", "emot5", "emot6", "emot7", "emot8", "emot9",
            "emota", "emotb", "emotc", "emotd", "emote", "emotf", "emotg", "emoth", "emoti"
        };
        Show("Mail/ChooseSmilePopup", null, null, null, null, values, -1, null, smileObj=>onResponse((string)smileObj), true, AppGlobalVariables.MobileUI ? "MobileAtlas" : "MainGUIAtlas");
    }

    private static void Show(string popupName, List<string> icons, List<string> secondaryIcons, List<string> names, List<Func<string>> secondaryNames, List<object> values, int selectedInd, Action<int> onResponse, Action<object> onResponseWithValues, bool cancelleable,
        string atlasName)
    {
        var popup = PopUpController.Instance.showPopUp(popupName).GetComponent<ElementSelectionPopup>();
        popup.Init(icons, secondaryIcons, names, secondaryNames, values, selectedInd, onResponse,onResponseWithValues, cancelleable, atlasName);
    }

    #endregion

    /// <summary>
    /// The template prefab is kept inactive and centering starts switched off; Init decides whether
    /// to turn centering on.
    /// </summary>
    void Awake()
    {
        if (_prefab != null)
        {
            _prefab.gameObject.SetActive(false);
        }
        if (_centeringItems != null)
        {
            _centeringItems.enabled = false;
        }
    }

    private void Init(List<string> icons, List<string> secondaryIcons, List<string> names, List<Func<string>> secondaryNames, List<object> values, int selectedInd, Action<int> onResponse, Action<object> onResponseWithValues, bool cancelleable, string atlasName)
    {
        _cancelleable = cancelleable;
        _onResponse = onResponse;
        _onResponseWithValues = onResponseWithValues;
        _values = values;

        // With predefined items, only the callbacks and values are stored and no views are built;
        // clicks still map by index into _values.
        if (_predefinedShownItems) return;
        // The count is taken from icons, else names, else values, so values must be non-null when
        // both other lists are null. names, secondaryNames and values are indexed up to this
        // count; only secondaryIcons is length-checked.
        int count = icons != null ? icons.Count : (names != null ? names.Count : values.Count);
        // The loop below indexes _shownItems up to count and relies on this call to provide that
        // many views.
        AppUtils.AdjustViewsCount(_shownItems, Repositionable.GetGameObject(), _prefab, count, true);
        for (var i = 0; i < count; i++)
        {
            var name = names != null ? names[i] : string.Empty;
            var secName = secondaryNames != null ? secondaryNames[i] : null;
            var ico = icons != null ? icons[i] : string.Empty;
            var secondaryIco = secondaryIcons != null && secondaryIcons.Count > i ? secondaryIcons[i] : string.Empty;
            var val = values != null ? values[i] : null;
            // The item at selectedInd is marked as checked; -1 marks none.
            _shownItems[i].Show(name, secName, ico, secondaryIco, values != null ? values[i] : null, atlasName, selectedInd == i);
        }
        MonoBehaviourInstance.RepositionAfterSmallDelay(Repositionable);
        if (_closeParent != null)
        {
            _closeParent.SetActive(cancelleable);
        }
        
        // Lists longer than _maxItemsToCenter (default 8) stay at the origin and the scroll panel
        // is reset next frame; shorter lists are centered next frame. For example, 5 items are
        // centered and 9 items scroll.
        if (count > _maxItemsToCenter)
        {
            if (_centeringItems != null)
            {
                _centeringItems.transform.localPosition = Vector3.zero;
                _centeringItems.enabled = false;
            }
            if (_panel != null)
            {
                MonoBehaviourInstance.ExecuteAtNextFrame(() => _panel.ResetPosition());
            }
        }
        else
        {
            if (_centeringItems != null)
            {
                _centeringItems.enabled = true;
                MonoBehaviourInstance.ExecuteAtNextFrame(() => _centeringItems.StartCenterTableAlign());
            }
        }
    }

    public void OnItemClick(GameObject item)
    {
        // The popup is closed first. The clicked item is then found by object identity, and its
        // index also picks the entry in _values for the value callback.
        PopUpController.Instance.closePopup();
        for (var i = 0; i < _shownItems.Count; i++)
        {
            if (_shownItems[i].gameObject == item)
            {
                if (_onResponse != null)
                {
                    _onResponse(i);
                }
                if (_onResponseWithValues != null)
                {
                    _onResponseWithValues(_values[i]);
                }
                return;
            }
        }
    }

    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }
}
