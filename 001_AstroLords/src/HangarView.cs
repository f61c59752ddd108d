/*
 * Builds the 3D hangar scene: the ship of the selected captain, an asteroid for the shown base's
 * type and a starbase model for its level and premium state. It observes the battle-general
 * selection, shown-base changes and the selected captain itself, and every notification reruns
 * UpdateView. UpdateView rebuilds a model only when the cached key for that model differs. When
 * the selected captain is not stationed on the shown base, it selects the first own lord that is,
 * or none. It raises _programmaticalChange around that call so the notification the call triggers
 * does not re-enter UpdateView.
 */
using System.Collections.Generic;
using AstroLords.Domain;
using AstroLords.Generals;
using AstroLords.Observers;
using AstroLords.Player;
using UnityEngine;

public class HangarView : MonoBehaviour, IObserver {

    /// <summary>
    /// True only around ArenaModel.SetGeneralForBattle in
    /// RestrictSelectedCapToPositionedOnShownBase, so notifications raised synchronously by that
    /// call are ignored.
    /// </summary>
    private bool _programmaticalChange;

    /// <summary>
    /// The captain currently observed; UpdateShownCap keeps it equal to
    /// ArenaModel.CurrentGeneralForBattle.
    /// </summary>
    private LordInfo _cap;

    [SerializeField]
    private Transform _shipParent;
    private GameObject _shownShip;
    private ShipType _shownShipType;

    [SerializeField]
    private Transform _asteroidParent;
    private BaseAsteroid _shownAster;
    private Assets.Scripts.Clean.Configuration.BasesConfig.BaseType _shownAsterType;

    [SerializeField]
    private Transform _starbaseParent;
    private GameObject _shownStarbase;
    private bool _shownStarbaseIsPrem = false;
    /// <summary>
    /// Starts at -1, so the first UpdateStarbaseView builds a model unless the starbase level is
    /// also -1.
    /// </summary>
    private int _shownStarbaseLevel = -1;

    void IObserver.UpdateData(IObservable data)
    {
        if (_programmaticalChange)
        {
            return;
        }
        UpdateView();
    }

    private void Awake()
    {
        ArenaModel.CurrentGeneralIdForBattleObservable.AddObserver(this);
        BaseView2.ShownBaseChanges.AddObserver(this);
    }

    private void OnDestroy()
    {
        ArenaModel.CurrentGeneralIdForBattleObservable.RemoveObserver(this);
        BaseView2.ShownBaseChanges.RemoveObserver(this);
        if (_cap != null)
        {
            _cap.RemoveObserver(this);
        }
    }

    private void UpdateView()
    {
        // The captain is synced before the ship is drawn; UpdateShipView may change the selection
        // again through RestrictSelectedCapToPositionedOnShownBase.
        UpdateShownCap();
        UpdateShipView();
        UpdateAsteroidView();
        UpdateStarbaseView();
    }

    private void Start()
    {
        UpdateView();
    }

    /// <summary>
    /// Moves the observer registration from the old captain to the new one. Returning early when
    /// nothing changed avoids adding this observer twice.
    /// </summary>
    private void UpdateShownCap()
    {
        if (_cap == ArenaModel.CurrentGeneralForBattle)
        {
            return;
        }
        if (_cap != null)
        {
            _cap.RemoveObserver(this);
        }
        _cap = ArenaModel.CurrentGeneralForBattle;
        if (_cap != null)
        {
            _cap.AddObserver(this);
        }
    }

    private void UpdateShipView()
    {
        RestrictSelectedCapToPositionedOnShownBase();

        ShipType shipType = ShipType.NONE;
        if (_cap != null)
        {
            shipType = _cap.ship.shipType;
        }
        // Example: switching between two captains who fly the same ship type keeps the existing
        // model instead of recreating it.
        if (_shownShipType == shipType)
        {
            return;
        }
        _shownShipType = shipType;
        if (_shownShip != null)
        {
            Destroy(_shownShip);
        }
        // The type is NONE when no captain is selected; then no ship is created and the field is
        // cleared.
        if (_shownShipType != ShipType.NONE)
        {
            _shownShip = Assets.Scripts.Base.CommonResourceContainer.CreateHangarShip(_shownShipType);
            SetParent(_shownShip.transform, _shipParent);
        }
        else
        {
            _shownShip = null;
        }
    }

    private void UpdateAsteroidView()
    {
        if (_shownAsterType == BaseView2.ShownBase.Type)
        {
            return;
        }
        _shownAsterType = BaseView2.ShownBase.Type;
        if (_shownAster != null)
        {
            Destroy(_shownAster.gameObject);
        }
        _shownAster = Assets.Scripts.Base.CommonResourceContainer.CreateAsteroidInstance(_shownAsterType, true);
        SetParent(_shownAster.transform, _asteroidParent);
    }

    private void UpdateStarbaseView()
    {
        // Rebuilds only when the level or the premium flag changes. Example: level 3 standard to
        // level 3 premium rebuilds, while level 3 premium to level 3 premium does not.
        if (_shownStarbaseLevel == BaseView2.ShownBase.Starbase.Level && _shownStarbaseIsPrem == (BaseView2.ShownBase.Starbase.BuildingType == EntityType.StarbasePremium))
        {
            return;
        }

        _shownStarbaseLevel = BaseView2.ShownBase.Starbase.Level;
        _shownStarbaseIsPrem = BaseView2.ShownBase.Starbase.BuildingType == EntityType.StarbasePremium;

        if (_shownStarbase != null)
        {
            Destroy(_shownStarbase);
        }
        _shownStarbase = Assets.Scripts.Base.CommonResourceContainer.CreateStarbaseInstance(BaseView2.ShownBase.Starbase, false, false);
        SetParent(_shownStarbase.transform, _starbaseParent);
    }

    /// <summary>
    /// Reparents the object and resets its local transform so the model sits exactly at the anchor,
    /// with unit scale and no rotation.
    /// </summary>
    private void SetParent(Transform tr, Transform parent)
    {
        tr.parent = parent;
        tr.localPosition = Vector3.zero;
        tr.localScale = Vector3.one;
        tr.localRotation = Quaternion.identity;
    }

    private void RestrictSelectedCapToPositionedOnShownBase()
    {
        // The current captain is kept when it is on a base and that base is the shown one.
        if (_cap != null && _cap.position.Type == BaseLordLocation.LordsPositionType.BASE &&
            _cap.position.BaseId == BaseView2.ShownBaseId)
        {
            return;
        }
        List<LordInfo> lords = PlayerModel.CurrPlayer.OwnLords;
        foreach (var lord in lords)
        {
            if (lord.position.Type == BaseLordLocation.LordsPositionType.BASE && lord.position.BaseId == BaseView2.ShownBaseId)
            {
                _programmaticalChange = true;
                ArenaModel.SetGeneralForBattle(lord.Id);
                _programmaticalChange = false;
                UpdateShownCap();
                return;
            }
        }
        _programmaticalChange = true;
        // -1 is passed when no own lord is stationed on the shown base.
        ArenaModel.SetGeneralForBattle(-1);
        _programmaticalChange = false;
        // Called directly because the notification from SetGeneralForBattle was suppressed by the
        // flag.
        UpdateShownCap();
    }
}
