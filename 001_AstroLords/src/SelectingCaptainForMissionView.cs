/*
 * Provides a selectable captain entry for mission setup. SetObservedCaptain stores the id, creates
 * the captain view child on first use and reuses it afterwards, then sets the selection and the
 * microchip count. Select and deselect presses switch which of two parent objects is shown.
 * Consumption mirrors the displayed microchip figure.
 */
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.UI;
using Assets.Scripts.AstroLords.Controllers;
using UnityEngine;

public class SelectingCaptainForMissionView : MonoBehaviour
{
    [SerializeField] private CaptainView _captainPrefab;
    [SerializeField] private GameObject _selectedParent;
    [SerializeField] private GameObject _notSelectedParent;
    [SerializeField] private UILabel    _microchips;

    private CaptainView _captain;
    private LordInfo    _lord;

    public bool IsSelected { get; private set; }
    public long CaptainId  { get; private set; }
    public int  Consumption { get; private set; }

    public void SetObservedCaptain(long id, bool selected, int microchips)
    {
        CaptainId = id;
        if (_captain == null)
        {
            // The child is created active with its owner hidden. Later calls only rebind it to the
            // new captain.
            _captain = NGUITools.AddChild(gameObject, _captainPrefab.gameObject, true).GetComponent<CaptainView>();
            _captain.gameObject.SetActive(true);
            _captain.HideOwner();
        }
        _captain.SetObservedCaptain(PlayerModel.CurrPlayer.GetGeneralById(id, false));
        UpdateSelection(selected);
        UpdateMicrochips(microchips);
    }

    public void UpdateMicrochips(int microchips)
    {
        _microchips.text = microchips.ToString();
        Consumption = microchips;
    }

    /// <summary>
    /// Exactly one of the two parents is active, matching IsSelected.
    /// </summary>
    private void UpdateSelection(bool selected)
    {
        IsSelected = selected;
        _selectedParent.SetActive(IsSelected);
        _notSelectedParent.SetActive(!IsSelected);
    }

    public void OnSelectPressed()
    {
        UpdateSelection(true);
    }

    public void OnDisSelectPressed()
    {
        UpdateSelection(false);
    }
}
