/*
 * Switches a list screen between normal and edit mode and deletes the items selected in edit mode.
 * Init supplies one callback that returns the items shown and another that does the deletion. It
 * must run first, because every mode change walks the shown items. Each item's EditableView swaps
 * its own parents and clears its checkbox when its mode changes. OnDeletePressed gathers the
 * checked items, shows a waiting overlay and returns to normal mode when deletion reports back.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Clean.Configuration;
using UnityEngine;

public class EditModeView : MonoBehaviour 
{
    public interface IItem
    {
        EditableView Editable { get; }
    }

	[SerializeField]
    GameObject _editModeParent;

	[SerializeField]
    GameObject _normalModeParent;

	[SerializeField]
    private WaitingArrowWithBlackout _removeWaiting;

	Func<IEnumerable<IItem>> _getShownItems;
    Action<List<IItem>, Action<bool>> _deleteItems;

    bool _editMode;

    public void Init(Func<IEnumerable<IItem>> GetShownItems, Action<List<IItem>, Action<bool>> deleteItems)
    {
        _getShownItems = GetShownItems;
        _deleteItems = deleteItems;
        // Forced, so the widgets are set to normal mode even though _editMode already starts
        // false.
        EnableEditMode(false, force:true);
    }

    public void EnableEditMode(bool enable, bool force)
    {
        if (_editMode == enable && !force)
        {
            return;
        }

        _editMode = enable;
        _editModeParent.SetActive(enable);
        _normalModeParent.SetActive(!enable);

        foreach (var it in _getShownItems())
        {
            // Items get force false, so an item already in the requested mode keeps its checkbox
            // state.
            it.Editable.EnableEditMode(enable, false);
        }
    }

	public void OnEditPressed() 
    {
        EnableEditMode(true, false);
    }

	public void OnDoneEditPressed() 
    {
        EnableEditMode(false, false);
    }

    public void OnDeletePressed()
    {
        var itemsToDelete = new List<IItem>();
        foreach (var it in _getShownItems())
        {
            if (it.Editable.Selected)
            {
                itemsToDelete.Add(it);
            }
        }

        _removeWaiting.ShowWaiting();
        // Edit mode is left whatever the success flag says.
        RemoveItems(itemsToDelete, success =>
        {
            _removeWaiting.Hide();
            EnableEditMode(false, false);
        });
    }

    private void RemoveItems(List<IItem> itemsToDelete, Action<bool> onComplete)
    {
        // An empty selection completes at once with success and never reaches the delete callback.
        if (itemsToDelete.Count == 0)
        {
            if (onComplete != null)
            {
                onComplete(true);
            }
            return;
        }

        _deleteItems(itemsToDelete, onComplete);
    }

    [Serializable]
    public class EditableView
    {
        public bool Selected { get { return _selection.isChecked; } }

        [SerializeField]
        GameObject _editModeParent;        

        [SerializeField]
        GameObject _normalModeParent;

        [SerializeField]
        UICheckbox _selection;

        bool _editMode;

        public void EnableEditMode(bool enable, bool force)
        {
            if (_editMode == enable && !force)
            {
                return;
            }

            _editMode = enable;

            // Each real mode change unchecks an item that has a checkbox, so its selection doesn't
            // carry into the next edit session.
            if (_selection != null)
            {
                _selection.isChecked = false;
            }

            // The normal-mode parent is toggled only together with the edit-mode parent, so an
            // item without the latter gets no visual switch.
            if (_editModeParent != null)
            {
                _editModeParent.SetActive(enable);
                _normalModeParent.SetActive(!enable);    
            }
        }
    }
}
