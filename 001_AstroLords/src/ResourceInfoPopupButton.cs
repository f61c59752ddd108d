/*
 * Keeps a label showing the count of one resource, or one resource category, on the shown base,
 * and opens its info popup on click. The count is refreshed on a timer and again at once when the
 * shown base changes. With _indissolable set, an IndissolubleNumber moves the shown value toward
 * each new target, and up and down markers show the direction. The base's access level decides
 * between the real count and "???", and storage over its limit turns the count red.
 */
using System;
using AstroLords.Cards;
using UnityEngine;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Observers;

public class ResourceInfoPopupButton : MonoBehaviour, IObserver
{
    public const string UnknownCount = "???";
    const float ChangeSpeed = 4f;

    [SerializeField]
    UILabel _count;
    [SerializeField]
    EntityType _resource;
    [SerializeField]
    EntityCategory _category = EntityCategory.NotRelatedToAnyStorage;
    [SerializeField]
    float _updateInterval = 1f;
    [SerializeField]
    bool _indissolable;

    [SerializeField]
    GameObject _changingDownParent;
    [SerializeField]
    GameObject _changingUpParent;

    /// <summary>
    /// While false, the next target update jumps straight to its value; the first update sets it to
    /// true so later ones animate.
    /// </summary>
    bool _inited;
    float _elapsedTime;

    IndissolubleNumber _indissolableCount = new IndissolubleNumber(ChangeSpeed, 0);

    void IObserver.UpdateData(IObservable data)
    {
        // Clearing _inited makes the count for the newly shown base jump instead of animating from
        // the old base's value.
        _inited = false;
        UpdateIndissolableTarget();
        UpdateView();
    }

    void OnClick()
    {
        InfoPopups.Show(_resource);
    }

    void OnEnable()
    {
        if (AstroLords.Player.BaseView2.ShownBase != null)
        {
            Init();
        }
        else
        {
            _count.text = string.Empty;
            // The label stays blank until a base is shown, and Init runs once that condition
            // holds.
            GameController.ExecuteAfterConditionSatisfied(() => AstroLords.Player.BaseView2.ShownBase != null, Init);
        }
    }

    void Init()
    {
        _inited = false;
        _indissolableCount.SetTargetValue(CalcTargetCount(), true);
        UpdateView();

        // Starts the timer at a random point in the interval so that several buttons spread out
        // their refreshes. Example: an interval of 1 and a random value of 0.4 give the first
        // refresh after about 0.6 s.
        _elapsedTime = _updateInterval * UnityEngine.Random.value;
        AstroLords.Player.BaseView2.ShownBaseChanges.AddObserver(this);
    }

    void OnDisable()
    {
        AstroLords.Player.BaseView2.ShownBaseChanges.RemoveObserver(this);
    }

    void Update()
    {
        if (AstroLords.Player.BaseView2.ShownPlayer == null || AstroLords.Player.BaseView2.ShownBase == null)
            return;

        UpdateIndissolable();

        // The animation advances every frame, but the timed refresh is skipped while ShouldUpdate
        // is false.
        if (!ShouldUpdate)
            return;

        _elapsedTime += Time.deltaTime;
        if (_elapsedTime > _updateInterval)
        {
            UpdateView();
            UpdateIndissolableTarget();
            _elapsedTime = 0;
        }
    }

    bool ShouldUpdate
    {
        get
        {
            // On the mobile UI, the refresh runs only while the top panel is shown.
            return AppGlobalVariables.MobileUI ? SceneGUIHider.TopPanelShown : true;
        }
    }

    void UpdateView()
    {
        if (_count == null)
            return;
        if (!EnoughAccess)
        {
            _count.text = UnknownCount;
            _count.color = Color.white;
            return;
        }
        string countText;
        Color countColor;
        EntityCategory category;

        if (_resource == EntityType.Energy)
        {
            // Shows free energy clamped at 0 over generation: free -5 with generation 20 reads
            // 0/20, both formatted by ToResourceString. Energy never turns red.
            countText = Mathf.Max(0, GetCount()).ToResourceString() + "/" + AstroLords.Player.BaseView2.ShownBase.EnergyGeneration.ToResourceString();
            category = EntityCategory.NotRelatedToAnyStorage;
        }
        else
        {
            countText = GetCount().ToResourceString();
            if (_resource != EntityType.None)
            {
                category = Entity.EntityTypeToCategory(_resource);
            }
            else
            {
                category = _category;
            }
        }
        // Red only for a storage category that the shown base reports as over its limit.
        bool overLimit = category != EntityCategory.NotRelatedToAnyStorage
            && AstroLords.Player.BaseView2.ShownBase.IsOverlimit(category);
        countColor = overLimit ? Color.red : Color.white;

        _count.text = countText;
        _count.color = countColor;
    }

    int GetCount()
    {
        if (_indissolable == false)
        {
            return CalcTargetCount();
        }
        return _indissolableCount.IntValue;
    }

    int CalcTargetCount()
    {
        // With no resource type, the configured category is counted. An alien viewer sees what
        // could be robbed rather than what is stored.
        if (_resource == EntityType.None)
        {
            if ((AstroLords.Player.BaseView2.ShownPlayer.IsAlien))
                return AstroLords.Player.BaseView2.ShownBase.ResourcesToBeRobbed.GetQuantityByCategory(_category);
            return AstroLords.Player.BaseView2.ShownBase.EntitiesCountByCategoryOnBase(_category);
        }
        if (_resource == EntityType.Worker)
        {
            return AstroLords.Player.BaseView2.ShownBase.FreeWorkers;
        }
        if (_resource == EntityType.Energy)
        {
            return AstroLords.Player.BaseView2.ShownBase.FreeEnergy;
        }

        if (AstroLords.Player.BaseView2.ShownPlayer.IsAlien)
            return AstroLords.Player.BaseView2.ShownBase.ResourcesToBeRobbed.GetQuantityInEntityType(_resource);

        return AstroLords.Player.BaseView2.ShownBase.EntitiesCountOnBase(_resource);
    }

    bool EnoughAccess
    {
        get
        {
            if (AstroLords.Player.BaseView2.ShownBase == null)
                return false;
            // Full control shows everything. BUILDINGS or above shows only category counts and
            // types that are not user-storable, and lower levels show "???".
            if (AstroLords.Player.BaseView2.ShownBase.AccessLevel == AstroLords.Domain.Missions.Result.ObtainedAccessLevel.FULL_CONTROLL)
                return true;
            if (AstroLords.Player.BaseView2.ShownBase.AccessLevel >= AstroLords.Domain.Missions.Result.ObtainedAccessLevel.BUILDINGS)
            {
                return (_resource == EntityType.None) || !Entity.IsUserStorable(_resource);
            }
            return false;
        }
    }

    void UpdateIndissolable()
    {
        if (!_indissolable)
            return;

        if (_indissolableCount.IsChanging)
        {
            _indissolableCount.Update();
            UpdateView();
            if (_changingUpParent != null)
            {
                // The marker shows the direction toward the target: a value below the target shows
                // the up marker, anything else the down marker. _changingDownParent must be
                // assigned whenever _changingUpParent is.
                bool toUpper = _indissolableCount.IntValue < _indissolableCount.IntTargetValue;
                _changingUpParent.SetActive(toUpper);
                _changingDownParent.SetActive(!toUpper);
            }
        }
        else
        {
            if (_changingUpParent != null)
            {
                _changingUpParent.SetActive(false);
                _changingDownParent.SetActive(false);
            }
        }
    }

    void UpdateIndissolableTarget()
    {
        _indissolableCount.SetTargetValue(CalcTargetCount(), !_inited);

        _inited = true;
    }
}
