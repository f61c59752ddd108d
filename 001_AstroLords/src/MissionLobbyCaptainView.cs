/*
 * Shows one lord in the mission lobby grid together with its select or equip buttons. Show creates
 * the inner CaptainView from the prefab on first use, reuses it for later lords and then applies
 * the selection. For lords owned by the current player, an unselected entry offers select and a
 * selected one offers equip; other lords show neither. Pressing select hands the lord to
 * MissionBattleLobbyView.Instance, which updates every entry.
 */
using AstroLords.Domain;
using AstroLords.Player;
using UnityEngine;

public class MissionLobbyCaptainView : MonoBehaviour
{
    [SerializeField]
    private CaptainView _capViewPrefab;

    [SerializeField]
    private Transform _capViewParent;

    private CaptainView _capView;

    [SerializeField]
    private GameObject _selectButtonParent;

    [SerializeField]
    private GameObject _equipButtonParent;

    private LordInfo _cap;

    private bool _selected;

    public void Show(LordInfo cap, bool selected)
    {
        this._cap = cap;
        if (_capView == null)
        {
            _capView = Instantiate(_capViewPrefab) as CaptainView;
            _capView.transform.parent = _capViewParent;
            _capView.transform.localPosition = Vector3.zero;
            _capView.transform.localRotation = Quaternion.identity;
            _capView.transform.localScale = Vector3.one;
            _capView.gameObject.SetActive(true);
            _capView.SetForMission();
        }

        _capView.SetObservedCaptain(cap);

        SetSelection(selected);
    }

    public void SetSelection(bool selected)
    {
        this._selected = selected;
        bool playerOwn = _cap.Owner.Id == PlayerModel.CurrPlayer.Id;
        _selectButtonParent.SetActive(playerOwn && !_selected);
        _equipButtonParent.SetActive(playerOwn && _selected);
    }

    /// <summary>
    /// Read from the inner view, so it is only valid after Show has run.
    /// </summary>
    public long ShownCapId
    {
        get
        {
            return _capView.ShownCaptainId;
        }
    }

    public void OnSelectPressed()
    {
        MissionBattleLobbyView.Instance.OnSelectionChanged(_cap);
    }
}
