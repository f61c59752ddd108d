/*
 * Drives a dropdown that shows one selected entry plus a list of entries, each with an icon, an
 * optional second icon, a text and a secondary text produced by a delegate. By default SetItems
 * builds PopupListWithIconsItem rows under a grid, and a tweened popup is shown or hidden around
 * them. With _useSelectionPopup the class keeps only copies of the lists and opens
 * ElementSelectionPopup on click. In both modes a choice goes through SetSelected, which refreshes
 * the selected view, and SendSelectionChanged, which messages _eventReceiver while playing.
 * SetItems has to run before ChangeText, ChangeSecondaryText and SetItemColors, since they index
 * the lists and rows it fills.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupListWithIcons : MonoBehaviour
{
	private const int BorderHeight = 0;

	[SerializeField]
    private PopupListWithIconsItem _selectedItemView;
    [SerializeField]
    protected PopupListWithIconsItem _popupPrefab;
    [SerializeField]
    protected string _functionName = "OnSelectionChange";
    [SerializeField]
    protected GameObject _eventReceiver;
    [SerializeField]
    UISprite _popupBack;
    [SerializeField]
    UIGrid _itemsGrid;
    [SerializeField]
    private bool _useSelectionPopup = false;

    private int _itemsCount;
    private GameObject _lastHoveredObject;
	/// <summary>
	/// An index of -1 stands for no selection; SelectedItem and the fallbacks in SetItems treat it
	/// that way.
	/// </summary>
	protected int _selectedInd;
    /// <summary>
    /// The last chosen opening direction; SetItems resets it to downward.
    /// </summary>
    private bool _opensDown = true;
    /// <summary>
    /// Both _count and _itemsCount hold texts.Count from the last SetItems call.
    /// </summary>
    private int _count;
    protected ArrayList _items;
    protected List<string> _iconsForPopup;
    protected List<string> _secondaryIcons;
    protected List<string> _textsForPopup;
    protected List<Func<string>> _secondaryTexts;
    private List<Color> _itemColors;
    protected List<PopupListWithIconsItem> _itemsInPopup = new List<PopupListWithIconsItem>();
    [SerializeField]
    private UITweener _popupList;
    private Vector3 _defaultTweenerOpenedPos;
    private bool _directionInited = false;

	public bool Locked { get; set; }

    /// <summary>
    /// Reading returns the stored index; writing goes through SetSelected so the rows and the
    /// selected view update too.
    /// </summary>
    public int SelectedInd
    {
        get
        {
            return _selectedInd;
        }
        set
        {
            SetSelected(value);
        }
    }

    public virtual bool IsSelected(int i)
    {
        return SelectedInd == i;
    }

    /// <summary>
    /// Records the popup's opened position as the base for the direction offsets; skipped in
    /// selection-popup mode, which never moves _popupList.
    /// </summary>
    protected virtual void Awake()
    {
        if (_useSelectionPopup)
            return;
        _defaultTweenerOpenedPos = _popupList.transform.localPosition;
    }

    public void SetItems(List<string> icons, List<string> secondaryIcons, List<string> texts, List<Func<string>> secondaryTexts, int selected)
    {
        SetItems(icons, secondaryIcons, texts, secondaryTexts, selected, null);
    }

    /// <summary>
    /// Returns null when no item objects were passed to SetItems or the index is out of range, e.g.
    /// -1.
    /// </summary>
    public object SelectedItem
    {
        get
        {
            if (_items != null && -1 < SelectedInd && SelectedInd < _items.Count)
                return _items[SelectedInd];
            return null;
        }
    }

    public object GetItem(int i)
    {
        return _items[i];
    }

    /// <summary>
    /// Replaces all entries. texts sets the count, and icons, secondaryIcons and secondaryTexts,
    /// when given, need at least that many entries. The popup is closed first through
    /// OnLooseSelection.
    /// </summary>
    public virtual void SetItems(List<string> icons, List<string> secondaryIcons, List<string> texts, List<Func<string>> secondaryTexts, int selected, ArrayList items)
    {
        if (_popupPrefab == null)
        {
            // Without a separate prefab, the selected-item view serves as the row template.
            _popupPrefab = _selectedItemView;
        }
        _selectedInd = selected;
        OnLooseSelection();
        _items = items;
        // A null icon list becomes one empty name per text, so every row hides its icon.
        if (icons == null)
        {
            icons = new List<string>(texts);
            for (var i = 0; i < icons.Count; i++)
                icons[i] = string.Empty;
        }
        if (_popupBack != null)
        {
            // The background is one grid cell high per entry; e.g. cellHeight 40 with 5 texts
            // gives 200.
            _popupBack.transform.localScale = new Vector3(_popupBack.transform.localScale.x, _itemsGrid.cellHeight * texts.Count, 1);
        }
        
        // Copies are kept so ChangeText and ChangeSecondaryText can edit entries without touching
        // the caller's lists.
        _textsForPopup = new List<string>();
        foreach (string text in texts)
            _textsForPopup.Add(text);
        if (secondaryTexts == null)
            _secondaryTexts = null;
        else
        {
            _secondaryTexts = new List<Func<string>>();
            foreach (Func<string> text in secondaryTexts)
                _secondaryTexts.Add(text);
        }
        
        
        if (!_useSelectionPopup)
        {
            // The loop below relies on _itemsInPopup then holding at least texts.Count rows.
            AppUtils.AdjustViewsCount<PopupListWithIconsItem>(_itemsInPopup, _itemsGrid.gameObject, _popupPrefab, texts.Count, false, BorderHeight);
            
            MonoBehaviourInstance.RepositionAfterSmallDelay(_itemsGrid);

            for (int i = 0; i < texts.Count; i++)
            {
                Func<string> secText = secondaryTexts == null ? null : secondaryTexts[i];
                string secIco = secondaryIcons == null ? null : secondaryIcons[i];
                _itemsInPopup[i].Show(icons[i], secIco, texts[i], secText, ItemSelected(i));
            }
            if (_popupList != null)
            {
                // Puts the popup back at its downward position; UpdateOpeningDirection moves it
                // again on a click.
                _popupList.transform.localPosition = _defaultTweenerOpenedPos;
            }
        }
        else
        {
            _iconsForPopup = new List<string>();
            foreach (string str in icons)
                _iconsForPopup.Add(str);
        }

        // _secondaryIcons is replaced when a list is given. A null clears the previous copy.
        if (secondaryIcons != null)
        {
            _secondaryIcons = new List<string>();
            foreach (string str in secondaryIcons)
                _secondaryIcons.Add(str);
        }
        else
            _secondaryIcons = null;

        _itemsCount = texts.Count;

        if (_selectedItemView != null)
        {
            // Each value falls back to empty, or null for the delegate, when its list is missing
            // or too short or nothing is selected (-1).
            var icon = icons != null && icons.Count > selected && selected != -1 ? icons[selected] : string.Empty;
            var secondIc = secondaryIcons != null && secondaryIcons.Count > selected && selected != -1 ? secondaryIcons[selected] : string.Empty;
            var text = texts != null && texts.Count > selected && selected != -1 ? texts[selected] : string.Empty;
            var secondT = secondaryTexts != null && secondaryTexts.Count > selected && selected != -1 ? secondaryTexts[selected] : null;
            _selectedItemView.Show(icon, secondIc, text, secondT, false);
        }

        _count = texts.Count;

        // The rows may differ now, so the direction and any earlier colours are discarded.
        _directionInited = false;
        _opensDown = true;
        _itemColors = null;
    }

    protected virtual bool ItemSelected(int item)
    {
        return item == _selectedInd;
    }

    /// <summary>
    /// In popup mode each existing row is updated in place; in selection-popup mode there are no
    /// rows, so only the stored copy is replaced.
    /// </summary>
    public void SetSecondaryTexts(List<Func<string>> secondaryTexts)
    {
        if (!_useSelectionPopup)
        {
            for (var i = 0; i < _itemsCount; i++)
            {
                _itemsInPopup[i].ChangeSecondaryText(secondaryTexts[i]);
            }
        }
        else
        {
            if (secondaryTexts == null)
                _secondaryTexts = null;
            else
            {
                _secondaryTexts = new List<Func<string>>();
                foreach (Func<string> text in secondaryTexts)
                    _secondaryTexts.Add(text);
            }
        }

        if (_selectedItemView != null)
        {
            var secondaryText = (secondaryTexts != null &&
                      secondaryTexts.Count > _selectedInd && _selectedInd != -1)
                         ? secondaryTexts[_selectedInd]
                         : null;
            _selectedItemView.ChangeSecondaryText(secondaryText);
        }
    }

    public void ChangeText(int i, string text)
    {
        _textsForPopup[i] = text;
        if (_itemsInPopup.Count > i)
        {
            _itemsInPopup[i].ChangeText(text);
        }

        if (_selectedItemView != null && ItemSelected(i))
        {
            _selectedItemView.ChangeText(text);
        }
    }

    /// <summary>
    /// On the first single-entry change a list of nulls is created with one slot per text, so index
    /// i is valid.
    /// </summary>
    public void ChangeSecondaryText(int i, Func<string> text)
    {
        if (_secondaryTexts == null)
        {
            _secondaryTexts = new List<Func<string>>();
            foreach (string s in _textsForPopup)
            {
                _secondaryTexts.Add(null);
            }
        }

        _secondaryTexts[i] = text;
        if (_itemsInPopup.Count > i)
        {
            _itemsInPopup[i].ChangeSecondaryText(text);
        }

        if (_selectedItemView != null && ItemSelected(i))
        {
            _selectedItemView.ChangeSecondaryText(text);
        }
    }

    /// <summary>
    /// Colours pair one to one with the rows; in selection-popup mode there are no rows and the
    /// call does nothing.
    /// </summary>
    public void SetItemColors(List<Color> colors)
    {
        if (_useSelectionPopup)
            return;
        AppUtils.Assert(colors.Count == _itemsInPopup.Count, "Colors count should match items count");
        _itemColors = colors;
        UpdateItemColors();
    }

    private void UpdateItemColors()
    {
        if (_itemColors == null || _useSelectionPopup)
            return;
        if (_selectedItemView != null)
        {
            // The selected view takes the colour of the selected row.
            _selectedItemView.SetColor(_itemColors[SelectedInd]);
        }

        for (var i = 0; i < _itemsInPopup.Count; i++)
        {
            _itemsInPopup[i].SetColor(_itemColors[i]);
        }
    }

    void OnDisable()
    {
        OnLooseSelection();
    }

    /// <summary>
    /// Closes the popup once NGUI's selected object moves to something other than the selected
    /// view; _lastHoveredObject keeps this from repeating each frame for the same object.
    /// </summary>
    void Update()
    {
        if (_selectedItemView == null)
            return;
        if (UICamera.selectedObject != _lastHoveredObject && UICamera.selectedObject != _selectedItemView.gameObject)
        {
            _lastHoveredObject = UICamera.selectedObject;
            OnLooseSelection();
        }
    }

    /// <summary>
    /// Handles clicks from the selected view and from rows: a click on a row selects it, and each
    /// click that gets past Locked sends the change message.
    /// </summary>
    public virtual void OnItemClicked(GameObject target)
    {
		if (Locked)
			return;

        if (_useSelectionPopup)
        {
            // The chosen index comes back through OnItemInPopupSelected.
            ElementSelectionPopup.Show(_iconsForPopup, _secondaryIcons, _textsForPopup, _secondaryTexts, null, SelectedInd,
                                       OnItemInPopupSelected, true, _selectedItemView.AtlasName);
        }
        else
        {
            // The direction is settled before the popup opens from this click.
            UpdateOpeningDirection();
            for (int i = 0; i < _count; i++)
            {
                if (_itemsInPopup[i].gameObject == target)
                {
                    SetSelected(i);
                }
            }
            SendSelectionChanged();
        }
    }

    private void OnItemInPopupSelected(int selectedInd)
    {
        SetSelected(selectedInd);
        SendSelectionChanged();
    }

    protected void SendSelectionChanged()
    {
        // The message is sent only in play mode, and a receiver without the method is ignored.
        if (_eventReceiver != null && !string.IsNullOrEmpty(_functionName) && Application.isPlaying)
        {
            _eventReceiver.SendMessage(_functionName, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void SetSelected(int ind)
    {
        _selectedInd = ind;
        if (_useSelectionPopup)
        {
            // Shows the entry from the stored copies, passing null where a secondary list was not
            // given.
            Func<string> secondaryText = null;
            if (_secondaryTexts != null)
            {
                secondaryText = _secondaryTexts[_selectedInd];
            }
            string secondaryIco = null;
            if (_secondaryIcons != null)
                secondaryIco = _secondaryIcons[_selectedInd];
            _selectedItemView.Show(_iconsForPopup[_selectedInd], secondaryIco, _textsForPopup[_selectedInd], secondaryText, true);
        }
        else
        {
            for (int i = 0; i < _count; i++)
            {
                _itemsInPopup[i].SetSelected(ItemSelected(i));
            }

            if (_selectedItemView != null)
            {
                // Copies sprite names, text and delegate from the chosen row, then reapplies that
                // row's colour.
                _selectedItemView.Show(_itemsInPopup[_selectedInd]);
                if (_itemColors != null)
                    _selectedItemView.SetColor(_itemColors[_selectedInd]);
            }
        }
    }

    void OnLooseSelection()
    {
        if (_useSelectionPopup)
            return;
        if (_popupList != null)
        {
			// Resetting the tween before hiding lets the next opening play from the start.
			_popupList.Reset();
            _popupList.gameObject.SetActive(false);
        }
    }

    void UpdateOpeningDirection()
    {
        if (_useSelectionPopup)
            return;
        // Opens downward when the control is in the upper half of the screen; e.g. on a 1080-pixel
        // screen a y above 540 opens down.
        var openDown = UICamera.currentCamera.WorldToScreenPoint(transform.position).y > Screen.height/2;
        if (openDown == _opensDown && !_directionInited)
            return;

        var originalBounds = NGUIMath.CalculateRelativeWidgetBounds(_selectedItemView.transform);
        // Opening upward lifts the list by the selected view's height times entries plus one; e.g.
        // 30 units and 4 entries give 150.
        var yOffset = originalBounds.size.y*(_itemsCount + 1);
        var directionOffset = Vector3.up*yOffset;
        if (openDown)
            directionOffset = Vector3.zero;

        _popupList.transform.localPosition = _defaultTweenerOpenedPos + directionOffset;
        // When the tweener is a TweenPosition its target moves as well, so the animation ends at
        // the new place.
        var posTween = _popupList as TweenPosition;
        if (posTween != null)
            posTween.to = _defaultTweenerOpenedPos + directionOffset;

        _opensDown = openDown;
        _directionInited = true;
    }
}
