/*
 * Draws one starbase cannon slot and reacts to its buttons. Init stores the cannon model and base
 * id and fills the parts that do not change: level text, shell icon and count, cannon icon and
 * sector colour. The overload with callbacks also enables dragging when shells are loaded. Update
 * then redraws the repair state and level lock every frame, so Init must run first. The base is
 * looked up anew from the shown player on each access, so access level changes show up without
 * another Init.
 */
using System;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Domain;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class StarBaseCannonItemUI : MonoBehaviour
{
    [SerializeField]
    private GameObject _levelNeedsGO;
    [SerializeField]
    private GameObject _weaponInfoGO;
    [SerializeField]
    private DragDropItem _draggingItem;
    [SerializeField]
    private UILabel _needsLevelLabel;
    [SerializeField]
    private UISprite _cannonIcon;
    [SerializeField]
    private UISprite _weaponIcon;
    [SerializeField]
    private UISprite _weaponCircle;
    [SerializeField]
    private UILabel _weaponCount;
    [SerializeField]
    private GameObject _weaponCountFrame;
    /// <summary>
    /// Set by Init; Update reads it every frame without a null check.
    /// </summary>
    IReadonlyStarbaseCannonModel data;
    
    [SerializeField]
    private UIEventListener _weaponBtn;
    [SerializeField]
    private UIEventListener _repairBtn;
    [SerializeField]
    private GameObject _finishRepairingBtn;
    [SerializeField]
    private UISlider _repairProgressbar;
    [SerializeField]
    private UILabel _repairTimeLabel;

    /// <summary>
    /// Cached copies of the model's repair times, refreshed every frame while the cannon is broken.
    /// </summary>
    private long _endRepairingTime;
    private long _startRepairingTime;

    private IReadonlyStarbaseModel info { get { return ShownBase.Starbase; }}
    private long _baseId;
    private Action<IReadonlyStarbaseCannonModel> _onShellPressed;
    private Action<DragDropContainer, IReadonlyStarbaseCannonModel> _onShellDropped;

    void Start()
    {
        if (_weaponBtn != null)
            _weaponBtn.onClick += OnWeaponClick;
        if (_repairBtn != null)
            _repairBtn.onClick += OnRepairClick;
        if (_draggingItem != null)
            _draggingItem.OnDrop += OnWeaponDropped;
    }

    void Destroy()
    {
        if (_weaponBtn != null)
            _weaponBtn.onClick -= OnWeaponClick;
        if (_repairBtn != null)
            _repairBtn.onClick -= OnRepairClick;
        if (_draggingItem != null)
            _draggingItem.OnDrop -= OnWeaponDropped;
    }

    void Update()
    {
        // For a broken cannon, the progress bar shows only while repairing, and the start and
        // finish buttons also need full control of the base.
        if (data.broken)
        {
            _repairProgressbar.gameObject.SetActive(data.repairing);
            _repairBtn.gameObject.SetActive(!data.repairing && ShownBase.FullControl);
            _finishRepairingBtn.SetActive(data.repairing && ShownBase.FullControl);

            _endRepairingTime = data.GetEndRepairingTime;
            _startRepairingTime = data.GetStartRepairingTime;

            // When the cannon is not repairing, this return skips the progress math and also the
            // weapon info line at the end, which keeps its last state.
            if (!data.repairing)
                return;

            _repairTimeLabel.text = (_endRepairingTime - AppGlobalVariables.ServerTick).ToDayHourMinutesSecondsString(3);

            // Progress is elapsed over total repair ticks, clamped to 0..1. For example, start
            // 1000, end 1600 and now 1150 give 150 / 600 = 0.25.
            var elapsed = AppGlobalVariables.ServerTick - _startRepairingTime;
            var duration = _endRepairingTime - _startRepairingTime;
            float percentageProgress = Mathf.Clamp01((float)elapsed / (float)duration);
            _repairProgressbar.sliderValue = percentageProgress;
        }
        else
        {
            _repairProgressbar.gameObject.SetActive(false);
            _repairBtn.gameObject.SetActive(false);
            _finishRepairingBtn.SetActive(false);
            // The level lock is updated only while the cannon is intact.
            _levelNeedsGO.SetActive(info.Level < data.accessibleLevel);
        }

        _weaponInfoGO.SetActive(info.Level >= data.accessibleLevel);
    }

    private IReadonlyBaseModel ShownBase
    {
        get { return AstroLords.Player.BaseView2.ShownPlayer.GetBaseModel(_baseId); }
    }

    public void Init(IReadonlyStarbaseCannonModel cannonData, long baseId)
    {
        _baseId = baseId;
        data = cannonData;

        _needsLevelLabel.text = AstroLordsLocalization.getValue("STARBASE_ACCESSIBLE_LEVEL_TITLE") + cannonData.accessibleLevel;

        // No shell type or a zero quantity leaves the slot visually empty, with the icon hidden.
        if (cannonData.weaponType == EntityType.None || cannonData.quantity == 0)
        {
            _weaponIcon.spriteName = "icon_slot_clear";
            _weaponIcon.gameObject.SetActive(false);
        }
        else
        {
            _weaponIcon.spriteName = AtlasManager.GetEntityPicName(cannonData.weaponType);
            _weaponIcon.gameObject.SetActive(true);
        }

        // A quantity of -1 hides the count label and its frame; any other value, zero included, is
        // printed.
        if (cannonData.quantity == -1)
        {
            _weaponCount.gameObject.SetActive(false);
            if (_weaponCountFrame != null)
            {
                _weaponCountFrame.SetActive(false);
            }
        }
        else
        {
            _weaponCount.text = cannonData.quantity.ToString();
            _weaponCount.gameObject.SetActive(true);
            if (_weaponCountFrame != null)
                _weaponCountFrame.SetActive(true);
        }

        _cannonIcon.spriteName = cannonData.Ico;
		_cannonIcon.MakePixelPerfect();

        // The sector's integer value indexes AtlasManager.kQuarterColors, so it must fall within
        // that array.
        _weaponCircle.spriteName = AtlasManager.kQuarterColors[(int)cannonData.sector];

        // Clearing the callbacks and disabling drag here means a plain Init leaves the row
        // display-only, even when the row is reused after the callback overload.
        _onShellPressed = null;
        _onShellDropped = null;
        _draggingItem.enabled = false;
    }

    public void Init(IReadonlyStarbaseCannonModel cannonData, long baseId, bool callbacksEnabled, Action<IReadonlyStarbaseCannonModel> onShellPressed, Action<DragDropContainer, IReadonlyStarbaseCannonModel> onShellDropped)
    {
        Init(cannonData, baseId);

        // Callbacks and drag are kept only for a loaded cannon with callbacks enabled; otherwise
        // the reset from the first Init stands.
        if (cannonData.quantity > 0 && callbacksEnabled)
        {
            _onShellPressed = onShellPressed;
            _onShellDropped = onShellDropped;
            _draggingItem.enabled = true;
        }
    }

    public void OnClick()
    {
        StarbaseEquipmentInfoPopup.Show(data, _baseId);
    }

    private void OnWeaponClick(GameObject sender)
    {
        // Empty slots ignore the press. Otherwise a caller's callback takes priority over the
        // default weapon info popup.
        if (data.weaponType == EntityType.None || data.quantity == 0)
            return;
        if (_onShellPressed != null)
            _onShellPressed(data);
        else
            WeaponInfoPopup.Show(data.weaponType, data.quantity, _baseId, ShownBase.Starbase.Id, true, AstroLords.Player.BaseView2.ShownPlayer.Id);
    }

    private void OnWeaponDropped(DragDropContainer target)
    {
        //can return back (no need to remove shell from starbase when dropping over available weapon)
        _draggingItem.transform.SetParent(transform);
        _draggingItem.transform.localPosition = Vector3.zero;
        NGUITools.MarkParentAsChanged(_draggingItem.gameObject);
        
        //Dragging item can be available weapon slot (in laboratory, for example)
        if (_onShellDropped != null)
            _onShellDropped(target, data);
    }

    private void OnRepairClick(GameObject sender)
    {
        // Repair actions need full control of the base. The buttons are hidden otherwise, and this
        // check guards the click as well.
        if (!ShownBase.FullControl)
            return;
        StarbaseEquipmentRepairPopup.Show(data, _baseId);
    }

    private void OnFinishRepairingClick()
    {
        if (!ShownBase.FullControl)
            return;
        StarbaseController.OnFinishCannonRepairing(data, _baseId);
    }
}
