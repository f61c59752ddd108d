/*
 * A popup for moving a chosen number of shells or minibots between a base's stock and either a
 * lord's ship slot or a starbase cannon slot. Show opens the popup and hands a WeaponTransaction
 * to Init, which fills the widgets. The sign of maxQuantity sets the direction (zero or more loads
 * to the ship, negative unloads), and its absolute value sets the upper bound. The quantity can be
 * changed by slider, text input or a plus/minus control; each path snaps it through
 * GetCountConsideringVolleyFire and redraws through UpdateCounts, while Update moves the slider
 * after a short delay. PerformTransactionClick closes the popup and sends the request to the ship
 * or starbase controller, and static actions tell listeners when the popup opens and closes.
 */
using Battle.Weapons;
using System;
using System.Collections.Generic;
using UnityEngine;

public class WeaponTransactionView : MonoBehaviour
{
    /// <summary>
    /// A null lord marks a starbase transaction, in which case starbase supplies the base and
    /// cannon data. slotIndex picks the ship weapon slot or the starbase cannon slot.
    /// </summary>
    public struct WeaponTransaction
    {
        public int quantity;
        public readonly int slotIndex;
        public readonly int maxQuantity;
        public AstroLords.Domain.LordInfo lord;
        public AstroLords.Base.Buildings.IReadonlyStarbaseModel starbase;
        public readonly StorageSlot slot;
        public readonly EntityType type;
        public WeaponTransaction(int slotIndex, EntityType type, int maxQuantity, StorageSlot slot, AstroLords.Domain.LordInfo lord, AstroLords.Base.Buildings.IReadonlyStarbaseModel starbase = null)
        {
            this.quantity = MathUtil.sign(maxQuantity);
            this.slotIndex = slotIndex;
            this.maxQuantity = maxQuantity;
            this.lord = lord;
            this.starbase = starbase;
            this.slot = slot;
            this.type = type;
        }
    };
    /// <summary>
    /// Seconds after the last count change before the slider is moved to match, so the slider moves
    /// once the count settles rather than on every change.
    /// </summary>
    private const float UpdateSliderDuration = 0.3f;
    
    private WeaponTransaction _transaction;

    /// <summary>
    /// Widgets shown only when unloading (first list) or only when loading (second list); Init
    /// switches them by direction.
    /// </summary>
    [SerializeField] List<GameObject> _fromShipToStockUIItems;
    [SerializeField] List<GameObject> _fromStockToShipUIItems;

    [SerializeField] UILabel _weaponDescription;
    [SerializeField] UILabel _weaponName;
    [SerializeField] UISprite _weaponIco;
    [SerializeField] UISprite _weaponCategory;
    [SerializeField] UISprite _weaponIcoSmall;
    [SerializeField] AstroLords.Tutorial.ClickableWithName _weaponButton;
    [SerializeField] UISprite _weaponBubble;
    [SerializeField] GameObject _starbaseParent;
    [SerializeField] GameObject _captainParent;
    [SerializeField] UISprite _shipIco;
    [SerializeField] UISprite _starbaseCannonIco;
    [SerializeField] GameObject _performButton;

    /// <summary>
    /// _loadedCount and its copy show the slot count after the move; _unloadedCount shows the stock
    /// left on the base afterwards.
    /// </summary>
    [SerializeField] UILabel _loadedCount;
    [SerializeField] UILabel _loadedCount2;
    [SerializeField] UILabel _unloadedCount;

    [SerializeField] UILabel _loadedDivMax;

    /// <summary>
    /// True only while UpdateCounts writes to the widgets. The slider and input change callbacks
    /// this triggers then return at once instead of recomputing the count.
    /// </summary>
    private bool _programmaticalChangesEnabled;

    [SerializeField] UIInput _input;
    [SerializeField] UILabel _transactionCount;
    [SerializeField] UISlider _slider;
    [SerializeField] PlusMinusBehaviourWithAcceleration _countPlusMinus;
    /// <summary>
    /// Init fires exactly one of the four opened actions; OnClosed fires from Close.
    /// </summary>
    public static Action OnWeaponLoadToShipOpened;
    public static Action OnWeaponUnloadFromShipOpened;
    public static Action OnMinibotsLoadToShipOpened;
    public static Action OnMinibotsUnloadFromShipOpened;
    public static Action OnClosed;

    /// <summary>
    /// The only way to open the popup, because Init is private. The prefab at this popup path must
    /// carry this component.
    /// </summary>
    public static void Show(WeaponTransaction transaction)
    {
        WeaponTransactionView instance = PopUpController.Instance.showPopUp("Hangar/WeaponTransactionPopup").GetComponent<WeaponTransactionView>();
        instance.Init(transaction);
    }

    /// <summary>
    /// float.MaxValue means no slider update is pending. UpdateCounts arms the timer with
    /// UpdateSliderDuration, and Update counts it down.
    /// </summary>
    private float _remainingTimeToUpdateSlider = float.MaxValue;

    void Awake()
    {
        // Subscribing in Awake wires the plus/minus control before Show calls Init.
        InitPlusMinus();
    }
    
    public void OnClosePressed()
    {
        Close();
    }

    void Close()
    {
        // The popup is closed before OnClosed listeners run.
        PopUpController.Instance.closePopup();
        if (OnClosed != null)
        {
            OnClosed();
        }
    }

    void Update()
    {
        UpdateSliderWithDelay();
    }

    /// <summary>
    /// A maxQuantity of zero counts as loading. MaxQuantity is the magnitude, so maxQuantity -12
    /// means unloading at most 12.
    /// </summary>
    bool LoadingToShip { get { return _transaction.maxQuantity >= 0; } }
    int MaxQuantity { get { return Math.Abs(_transaction.maxQuantity); } }

    void Init(WeaponTransaction transaction)
    {
        // With a lord, the perform button follows that lord's EquippingAllowed. For a starbase, it
        // appears only when the shown player is the current player.
        if(transaction.lord != null)
            _performButton.SetActive(transaction.lord.EquippingAllowed);
        else
        {
            _performButton.SetActive(AstroLords.Player.BaseView2.ShownPlayer == AstroLords.Player.PlayerModel.CurrPlayer);
        }

        _transaction = transaction;
        // The starting count is half the maximum, rounded down, so 9 gives 4. It is snapped to the
        // volley size further down.
        _transaction.quantity = MaxQuantity / 2;
        if (_transaction.quantity < 0)
            _transaction.quantity = -_transaction.quantity;

        foreach (var item in _fromShipToStockUIItems)
        {
            item.SetActive(!LoadingToShip);
        }
        foreach (var item in _fromStockToShipUIItems)
        {
            item.SetActive(LoadingToShip);
        }

        if (_weaponName != null)
            _weaponName.text = _transaction.slot.name;
        if (_weaponDescription != null)
            _weaponDescription.text = _transaction.slot.GetDescription(_transaction.lord, _transaction.starbase);
        _weaponIco.spriteName = _transaction.slot.icon;
        if(_weaponCategory != null)
            _weaponCategory.spriteName = AtlasManager.GetWeaponCategoryPicName(ShellConfig.GetWeaponCategory(_transaction.slot.weaponType));
        if (_weaponIcoSmall != null)
            _weaponIcoSmall.spriteName = _transaction.slot.icon;

        if (_weaponButton != null)
            _weaponButton.Init(Entity.EntityTypeToName(_transaction.slot.weaponType));

        // Minibots have no bubble sprite, so the bubble is hidden for them.
        if (_transaction.slot.weaponType != EntityType.Minibot)
        {
            _weaponBubble.spriteName = AtlasManager.GetWeaponBubblePicName(_transaction.slot.weaponType);
            _weaponBubble.gameObject.SetActive(true);
        }
        else
        {
            _weaponBubble.gameObject.SetActive(false);
        }

        bool isStarbaseTransaction = IsStarbaseTransaction;
        if (_starbaseParent != null)
            _starbaseParent.SetActive(isStarbaseTransaction);
        if (_captainParent != null)
            _captainParent.SetActive(!isStarbaseTransaction);

        if (isStarbaseTransaction)
        {
            // Cannon icons are numbered from 1, so slot index 0 uses cannon1_icon.
            _starbaseCannonIco.spriteName = string.Format("cannon{0}_icon", _transaction.slotIndex + 1);
            _starbaseCannonIco.MakePixelPerfect();
        }
        else
        {
            _shipIco.spriteName = AtlasManager.GetShipIcon(transaction.lord.ship.shipType);
            // The ship icon is sized pixel-perfect first and then scaled to 70%.
            _shipIco.MakePixelPerfect();
            _shipIco.transform.localScale *= 0.7f;
        }
        // One slider step per unit: step k stands for quantity k + 1 (see UpdateSliderWithDelay
        // and OnCountChangedFromSlider).
        _slider.numberOfSteps = MaxQuantity;
        _transaction.quantity = GetCountConsideringVolleyFire(_transaction.quantity);
        UpdateCounts();

        // UpdateCounts has just armed the 0.3 s delay. Resetting the timer to zero makes the next
        // call place the slider at once for the opening state.
        _remainingTimeToUpdateSlider = 0.0f;
        UpdateSliderWithDelay();

        // Exactly one opened action fires, chosen by direction and by whether the payload is
        // minibots.
        if (LoadingToShip)
        {
            if (IsMinibotTransaction)
            {
                if (OnMinibotsLoadToShipOpened != null)
                {
                    OnMinibotsLoadToShipOpened();
                }
            }
            else
            {
                if (OnWeaponLoadToShipOpened != null)
                {
                    OnWeaponLoadToShipOpened();
                }
            }
        }
        else
        {
            if (IsMinibotTransaction)
            {
                if (OnMinibotsUnloadFromShipOpened != null)
                {
                    OnMinibotsUnloadFromShipOpened();
                }
            }
            else
            {
                if (OnWeaponUnloadFromShipOpened != null)
                {
                    OnWeaponUnloadFromShipOpened();
                }
            }
        }
    }

    bool IsMinibotTransaction { get { return _transaction.slot.weaponType == EntityType.Minibot; } }

    public void OnWeaponInfoClicked()
    {
        long baseId;
        long lordId;
        // For a starbase, the starbase's BaseId and Id are passed as the base and lord ids. The
        // starbase flag tells the info popup which case applies.
        if (_transaction.lord != null)
        {
            baseId = _transaction.lord.position.BaseId;
            lordId = _transaction.lord.Id;
        }
        else
        {
            baseId = _transaction.starbase.BaseId;
            lordId = _transaction.starbase.Id;
        }
        WeaponInfoPopup.Show(_transaction.slot.weaponType, -1, baseId, lordId, _transaction.lord == null, AstroLords.Player.PlayerModel.CurrPlayer.Id);
    }

    EntityType ShellType { get { return _transaction.type; } }
    /// <summary>
    /// Returns the count the ship or cannon slot would hold after the move. The quantity is added
    /// when loading and subtracted when unloading, so 10 in the slot with quantity 4 gives 14 or 6.
    /// Minibots are checked first and read the lord's ship, so a minibot transaction needs a lord.
    /// </summary>
    int GetLoadedCount(int transactionQuantity)
    {
        transactionQuantity = LoadingToShip ? transactionQuantity : -transactionQuantity;
        if (IsMinibotTransaction)
            return transactionQuantity + _transaction.lord.ship.minibotCurrent;
        else if(!IsStarbaseTransaction)
            return transactionQuantity + _transaction.lord.ship.GetWeapon(_transaction.slotIndex).quantity;
        else
            return transactionQuantity + _transaction.starbase.GetCannonByIndex(_transaction.slotIndex).quantity;
    }

    /// <summary>
    /// Starbase transactions take the base id from the starbase model; all others take it from the
    /// lord's position.
    /// </summary>
    long BaseId
    {
        get
        {
            if(IsStarbaseTransaction)
                return _transaction.starbase.BaseId;
            return _transaction.lord.position.BaseId;
        }
    }

    /// <summary>
    /// Returns the stock left on the base after the move, read from the shown player's base model
    /// for this shell type. Loading takes the quantity away (stock 20 with quantity 4 gives 16),
    /// and unloading adds it.
    /// </summary>
    int GetCountInStock(int transactionQuantity)
    {
        return (LoadingToShip ? -transactionQuantity : transactionQuantity) + AstroLords.Player.BaseView2.ShownPlayer.GetBaseModel(BaseId).EntitiesCountOnBase(ShellType);
    }

    void UpdateCounts()
    {
        _programmaticalChangesEnabled = true;

        // Final clamp to 1..MaxQuantity, applied after volley snapping, so a snapped value above
        // the maximum is cut back here.
        _transaction.quantity = Mathf.Clamp(_transaction.quantity, 1, MaxQuantity);
        // The input text is not overwritten while the field has focus, so typing is not
        // interrupted.
        if (_input != null && !_input.selected)
            _input.text = _transaction.quantity.ToString();
        if (_transactionCount != null)
            _transactionCount.text = _transaction.quantity.ToString();

        // Restarts the slider countdown, so rapid changes keep postponing the slider move.
        _remainingTimeToUpdateSlider = UpdateSliderDuration;

        int loaded = GetLoadedCount(_transaction.quantity);

        _loadedCount.text = loaded.ToString();
        if (_loadedCount2 != null)
            _loadedCount2.text = _loadedCount.text;
        _unloadedCount.text = GetCountInStock(_transaction.quantity).ToString();

        if (_loadedDivMax != null)
        {
            _loadedDivMax.text = string.Format("{0} / {1}", _transaction.quantity, MaxQuantity);
        }

        _programmaticalChangesEnabled = false;

    }

    /// <summary>
    /// Called every frame from Update. When the countdown passes zero, the slider is set to step
    /// quantity - 1 and the timer returns to idle. With a maximum of 1, the slider is left where it
    /// is.
    /// </summary>
    private void UpdateSliderWithDelay()
    {
        _remainingTimeToUpdateSlider -= Time.deltaTime;
        if (_remainingTimeToUpdateSlider > 0.0f)
            return;

        if (MaxQuantity > 1)
            _slider.SetIntValue(_transaction.quantity - 1);

        _remainingTimeToUpdateSlider = float.MaxValue;
    }

    public void OnCountChangedFromSlider()
    {
        if (_programmaticalChangesEnabled)
            return;

        // Slider steps are zero-based, so step 0 is quantity 1. An unchanged value returns without
        // a redraw.
        int sliderQuantity = _slider.IntValue() + 1;
        if (sliderQuantity == _transaction.quantity) return;

        _transaction.quantity = GetCountConsideringVolleyFire(sliderQuantity);
        UpdateCounts();
    }

    public void OnCountChangedFromInput()
    {
        if (_programmaticalChangesEnabled)
            return;

        // Unparsable text resets both the field and the quantity to the maximum, replacing the
        // zero TryParse writes on failure.
        if (!int.TryParse(_input.text, out _transaction.quantity))
        {
            _input.text = MaxQuantity.ToString();
            _transaction.quantity = MaxQuantity;
        }

        _transaction.quantity = GetCountConsideringVolleyFire(_transaction.quantity);

        UpdateCounts();
    }

    /// <summary>
    /// Units moved per volley step: 1 for minibots, the lord's volley fire level for this shell on
    /// a ship, and the buffed bullet factor on a starbase.
    /// </summary>
    private int GetVolleyFireCount()
    {
        if (IsMinibotTransaction)
            return 1;

        if(!IsStarbaseTransaction)
            return _transaction.lord.GetVolleyFireLevel(_transaction.type);
        return GetStarbaseVolleyFireLevel(AstroLords.Player.BaseView2.ShownPlayer.Id, BaseId, _transaction.type);
    }

    bool IsStarbaseTransaction { get { return _transaction.lord == null; } }

    /// <summary>
    /// Starts from the weapon config's bulletFactor and lets the buff system adjust it. The context
    /// covers the player, base, starbase type, STARBASE ship type, and the weapon's sector,
    /// category and type. Value is the buffed result.
    /// </summary>
    public int GetStarbaseVolleyFireLevel(long playerId, long baseId, EntityType shell)
    {
        var wepConfig = AstroLords.Domain.WeaponConfigInfo.GetWeaponConfig(shell);
        var bulletFactor = new AstroLords.Buffs.BuffableInt(
            wepConfig.GetIntProperty(AstroLords.Domain.WeaponConfigProperty.bulletFactor),
            "BULLET_FACTOR",
            playerId,
            new AstroLords.Buffs.PredicatesCollection()
                .AddBaseId((int)baseId)
                .AddLordId((int)baseId)
                .AddLordType(AstroLords.Domain.Hangar.Starbase.StarBaseInfo.GetStarbaseType(baseId, playerId))
                .AddShipType(AstroLords.Domain.ShipType.STARBASE)
                .AddWeaponSectorIndex(wepConfig.sector)
                .AddWeaponCategory(wepConfig.category)
                .AddWeaponType(shell));
        return bulletFactor.Value;
    }

    int GetCountConsideringVolleyFire(int inputCount)
    {
        // Абсолютное минимальное значение выбранного снаряда - 1, независимо от волли
        // После переопределения inputCount волли уже будет учитываться, так как GetLoadedCount(inputCount) возьмет уже иное число
        if (inputCount == 0)
            inputCount++;

        // Adjusts the quantity so the slot count after the move is a multiple of the volley size.
        // Loading rounds up by loading more and steps back one volley if that passes the maximum:
        // volley 3, slot 4, input 4 gives 5 (slot 9), or 2 (slot 6) with maximum 4. Unloading
        // rounds the slot count up by unloading less and adds a volley if nothing would move:
        // volley 4, slot 10, input 1 gives -2, then 2 (slot 8).
        int volleyFire = GetVolleyFireCount();
        int loaded = GetLoadedCount(inputCount);

        if (LoadingToShip)
        {
            if (loaded % volleyFire != 0)
                inputCount += (volleyFire - loaded % volleyFire);
            if (inputCount > MaxQuantity)
                inputCount -= volleyFire;
        }
        else
        {
            if (loaded % volleyFire != 0)
                inputCount -= (volleyFire - loaded % volleyFire);
            if (inputCount <= 0)
                inputCount += volleyFire;
        }

        return inputCount;
    }

    private void InitPlusMinus()
    {
        _countPlusMinus.Subscribe(IncreaseQuantity, DecreaseQuantity, SetQuantity);
    }

    /// <summary>
    /// Acts only below the maximum and steps by count whole volleys, so volley 2, count 1 and
    /// quantity 4 give 6. The result is then snapped, and UpdateCounts clamps any overshoot.
    /// </summary>
    void IncreaseQuantity(int count)
    {
        if (_transaction.quantity < MaxQuantity)
        {
            _transaction.quantity += (GetVolleyFireCount() * count);
            _transaction.quantity = GetCountConsideringVolleyFire(_transaction.quantity);

            UpdateCounts();
        }
    }

    /// <summary>
    /// Mirrors IncreaseQuantity, acting only above 1.
    /// </summary>
    void DecreaseQuantity(int count)
    {
        if (_transaction.quantity > 1)
        {
            _transaction.quantity -= (GetVolleyFireCount() * count);
            _transaction.quantity = GetCountConsideringVolleyFire(_transaction.quantity);

            UpdateCounts();
        }
    }

    void SetQuantity(int count)
    {
        // process volley fire
        int volleyFire = GetVolleyFireCount();
        // Rounds the requested count down to whole volleys, so 7 with volley 3 gives 6. A count
        // below one volley gives 0, which the snap raises to at least 1 before adjusting.
        _transaction.quantity = volleyFire * (count / volleyFire);
        _transaction.quantity = GetCountConsideringVolleyFire(_transaction.quantity);
        UpdateCounts();
    }

    public void PerformTransactionClick()
    {
        // The popup closes before the request is sent; results arrive through the callbacks below.
        Close();
        if (IsMinibotTransaction)
        {
            // For ship transactions the direction comes from maxQuantity > 0, and the unsigned
            // quantity goes to the add or remove call.
            if (_transaction.maxQuantity > 0)
            {
                AstroLords.Generals.ShipController.AddMinibotsToShip(_transaction.lord.Id, _transaction.quantity, success => { OnPayloadBoughtResponceResult(); });
            }
            else
            {
                AstroLords.Generals.ShipController.RemoveMinibotsFromShip(_transaction.lord.Id, _transaction.quantity, success => { OnPayloadBoughtResponceResult(); });
            }
        }
        else if(!IsStarbaseTransaction)
        {
            if (_transaction.maxQuantity > 0)
            {
                AstroLords.Generals.ShipController.AddShellsToShip(_transaction.lord.Id, _transaction.slotIndex, _transaction.type,
                    _transaction.quantity, success => {
                        OnPayloadBoughtResponceResult();
                    });
            }
            else
            {
                AstroLords.Generals.ShipController.RemoveShellsFromShip(_transaction.lord.Id, _transaction.slotIndex,
                    _transaction.quantity, success => {
                        OnPayloadBoughtResponceResult();
                    });
            }
        }
        else
        {
            // The starbase call takes one signed amount, the quantity times MathUtil.sign of
            // maxQuantity, so the direction travels in the sign.
            AstroLords.Base.Buildings.StarbaseController.SetStarbaseWeapon(_transaction.starbase.BaseId, _transaction.slotIndex, _transaction.type,
                _transaction.quantity * MathUtil.sign(_transaction.maxQuantity))
                .AddResponder(new AstroLords.Services.Responder(OnPayloadBoughtStarbaseResponceResult, onResponceError));

        }
    }

    void OnPayloadBoughtResponceResult()
    {
    }

    void OnPayloadBoughtStarbaseResponceResult(AstroLords.Services.Response response)
    {
        // On success, the same signed amount is subtracted from the current player's entity count
        // for this shell type on the base.
        var quantity = _transaction.quantity * MathUtil.sign(_transaction.maxQuantity);
        AstroLords.Player.PlayerModel.CurrPlayer.SubtractFromEntitiesCount(_transaction.type, quantity, BaseId);
    }

    void onResponceError(Exception exception)
    {
        // Hides the waiting timer popup and shows a server error alert carrying the exception
        // text.
        WaitingTimerPopup.Hide();
        AppFacade.PopUpController.showAlertWithServerErrorMessage(exception.ToString());
    }
}
