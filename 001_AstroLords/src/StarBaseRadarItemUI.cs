/*
 * Draws one starbase radar slot in the same way as the cannon row. Init stores the radar model and
 * base id and sets the radius and level texts, and Update redraws the repair state every frame.
 * While the radar is broken, the radius is hidden and repair controls appear. Clicks open the info
 * or repair popup.
 */
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Domain;
using AstroLords.Domain.Missions.Result;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class StarBaseRadarItemUI : MonoBehaviour
{
    [SerializeField]
    private GameObject _levelNeedsGO;
    [SerializeField]
    private UILabel _needsLevelLabel;
    [SerializeField]
    private UILabel _radiusLabel;
    [SerializeField]
    private GameObject _radiusGO;

    [SerializeField]
    private UIEventListener _repairBtn;
    [SerializeField]
    private GameObject _finishRepairingBtn;
    [SerializeField]
    private UISlider _repairProgressbar;
    [SerializeField]
    private UILabel _repairTimeLabel;

    IReadonlyStarbaseRadarModel data;

    private long _endRepairingTime;
    private long _startRepairingTime;
    private long _baseId;

    void Start()
    {
        if (_repairBtn != null)
            _repairBtn.onClick += OnRepairClick;
    }

    void Destroy()
    {
        if (_repairBtn != null)
            _repairBtn.onClick -= OnRepairClick;
    }

    private IReadonlyBaseModel ShownBase
    {
        get { return AstroLords.Player.BaseView2.ShownPlayer.GetBaseModel(_baseId); }
    }

    /// <summary>
    /// Resolved anew on each access from the shown player's base, using _baseId.
    /// </summary>
    private IReadonlyStarbaseModel ShownStarbase
    {
        get { return ShownBase.Starbase; }
    }

    public void Init(IReadonlyStarbaseRadarModel radarData, long baseId)
    {
        _baseId = baseId;
        data = radarData;
        
        _radiusLabel.text = radarData.radarRadius.ToString();
        _needsLevelLabel.text = AstroLordsLocalization.getValue("STARBASE_ACCESSIBLE_LEVEL_TITLE") + data.accessibleLevel;
    }

    void Update()
    {
        if (data.broken)
        {
            _radiusGO.SetActive(false);
            // The start button needs full control, whereas the finish button shows whenever a
            // repair is running and the view is not of an alien base.
            _repairProgressbar.gameObject.SetActive(data.repairing);
            _repairBtn.gameObject.SetActive(!data.repairing && ShownBase.FullControl);
            _finishRepairingBtn.SetActive(data.repairing && !AppGlobalVariables.getUIStrategy.isAlienBaseShowed);

            _endRepairingTime = data.GetEndRepairingTime;
            _startRepairingTime = data.GetStartRepairingTime;

            if (!data.repairing)
                return;

            _repairTimeLabel.text = (_endRepairingTime - AppGlobalVariables.ServerTick).ToDayHourMinutesSecondsString(3);

            // Uses the same progress formula as the cannon row: elapsed over total ticks, clamped
            // to 0..1, so it reads 0 before the start and 1 after the end.
            var elapsed = AppUtils.serverTick - _startRepairingTime;
            var duration = _endRepairingTime - _startRepairingTime;
            float percentageProgress = Mathf.Clamp01((float)elapsed / (float)duration);
            _repairProgressbar.sliderValue = percentageProgress;
        }
        else
        {
            _repairProgressbar.gameObject.SetActive(false);
            _repairBtn.gameObject.SetActive(false);
            _finishRepairingBtn.SetActive(false);
            // The level lock and radius reappear only once the radar is intact.
            _levelNeedsGO.SetActive(ShownStarbase.Level < data.accessibleLevel);

            _radiusGO.SetActive(true);
        }
    }

    public void OnClick()
    {
        StarbaseEquipmentInfoPopup.Show(data, _baseId);
    }

    public void OnRepairClick(GameObject sender)
    {
        // Both repair actions return early unless the base is fully controlled.
        if (ShownBase.AccessLevel != ObtainedAccessLevel.FULL_CONTROLL)
            return;
        StarbaseEquipmentRepairPopup.Show(data, _baseId);
    }
    
    public void OnFinishRepairingClick()
    {
        if (ShownBase.AccessLevel != ObtainedAccessLevel.FULL_CONTROLL)
            return;
        StarbaseController.OnFinishRadarRepairing(data, _baseId);
    }
}
