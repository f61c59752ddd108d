/*
 * Fills one sell-popup slot for a stored lot and computes the sale price as the player picks an
 * amount and a currency. A SellSlotInfo subclass calls the Build overload for its type. That
 * overload stores the lot, picks a default currency, draws its sprites and lists the currencies
 * the lot's price uses. The slider maps to a quantity through SelectedAmountToSell, which also
 * refreshes the count label, and UpdateFinalPrice prices that quantity in Currency. Card lots can
 * switch the layout to a buff icon row with description labels, while weapon, minibot and
 * microchip lots leave the amount input alone. Build must run first, because OnEnable and
 * OnSliderChange do nothing until a lot is stored.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using AstroLords.UI.Shop.Helper;
using AstroLords.Domain;
using System;
using AstroLords.Buffs;

public class StorageSellSlot : UIBuilder
{
    /// <summary>
    /// Depth for the weapon and item picture sprites; the bubble, the card cover and the card
    /// picture use 14, 15 and 16.
    /// </summary>
    private const int _depth = 13;
	public GameObject _clockSlot;
    public UILabel timeLabel;
	public GameObject buffDescriptionLabel;
	public GameObject buffValueLabel;
	public UISlicedSprite bg;
	public GameObject iconsParent;
	public UISlider CountSlider;
    public UILabel Count;
    public UILabel FinalPrice;
    public GameObject InputGO;
    public GameObject Footer;
    public GameObject _currencyIconGameObject;
    public UIPopupList currencyPopupList; 

	private List<UISprite> _icons;
    /// <summary>
    /// These sprites are kept in fields so that a later Build on the same slot can destroy them
    /// first instead of stacking copies.
    /// </summary>
    private UISlicedSprite _cardCoverSprite;
    private UISlicedSprite _bubleSprite;
    private UISlicedSprite _weaponSprite;
    private readonly Vector3 _bubleScale = new Vector3(60f, 60f, 1f);
    private readonly Vector3 _bublePosition = new Vector3(0f, 0f, 0f); 
    private readonly Vector3 _weaponIconScale = new Vector3(60f, 60f, 1f);
    private readonly Vector3 _weaponIconPosition = new Vector3(1f, 0f, -100f);
    private readonly Vector3 _footerPosition = new Vector3(150f, -118f, 0f);
    private SellSlotInfo _sellSlotInfo;
    private int _basePrice;
    private int _count;

    public CurrencyType Currency { get; private set; }

    /// <summary>
    /// Resets the slider to zero and shows the price of the whole stored lot, not of the selected
    /// amount. Before any Build has run, it does nothing.
    /// </summary>
    public void OnEnable()
    {
        if (_sellSlotInfo == null)
            return;
        
        CountSlider.sliderValue = 0;
        UpdateFinalPrice(_sellSlotInfo);
    }

    public void Build(BaseWeaponSellSlotInfo lotInfo)
    {
        Debug.LogWarning("Weapon slot sell was built!");
        _sellSlotInfo = lotInfo;
        // Currency has to be chosen after _sellSlotInfo is set, because GetDefaultCurrency reads
        // that lot's price.
        Currency = GetDefaultCurrency();

        var config = WeaponConfig.Instance.GetConfig(lotInfo.SlotSubType);

        if (config != null)
        {
            Debug.LogWarning("Weapon is not null! " + config.type);

            if (_weaponSprite != null)
                NGUITools.Destroy(_weaponSprite.gameObject);
            _weaponSprite = NGUIToolsHelper.AddUISlicedSprite("weapon_ico_2", _weaponIconScale, _weaponIconPosition, gameObject, _depth);
            _weaponSprite.spriteName = Entity.EntityTypeToName(config.type);
            _weaponSprite.transform.localPosition = new Vector3(0, 0, -20f);

            if (_bubleSprite != null)
                NGUITools.Destroy(_bubleSprite.gameObject);
            // The bubble sprite is picked by the weapon's sector from a colour table and drawn at
            // depth 14.
            _bubleSprite = NGUIToolsHelper.AddUISlicedSprite(AtlasManager.kQuarterColors[config.sector], _bubleScale, _bublePosition, gameObject, 14);

            OnEnable();
            // One more step than the quantity lets the slider pick every amount from 0 to
            // Quantity. With Quantity 4 the steps are 0, 0.25, 0.5, 0.75 and 1, which give 0 to 4
            // items.
            CountSlider.numberOfSteps = lotInfo.Quantity + 1;
            UpdateCurrencySelection();
        }
        else
        {
            // When there is no weapon config, the slider and the currency list keep their old
            // state, although the lot and Currency have already been replaced.
            Debug.Log("weaponType: " + lotInfo.SlotSubType + " not found in Weapons.configs");
            return;
        }
    }

    public void Build(MinibotSellSlotInfo lotInfo)
    {
        _sellSlotInfo = lotInfo;
        Currency = GetDefaultCurrency();

        // Minibot and microchip lots drop both old sprites and show only the lot's icon; the
        // sector bubble appears only for weapons.
        if (_bubleSprite != null)
            NGUITools.Destroy(_bubleSprite.gameObject);
        if (_weaponSprite != null)
            NGUITools.Destroy(_weaponSprite.gameObject);

        _weaponSprite = NGUIToolsHelper.AddUISlicedSprite("weapon_ico_2", _weaponIconScale, _weaponIconPosition, gameObject, _depth);
        _weaponSprite.spriteName = lotInfo.IconName;
        _weaponSprite.transform.localPosition = new Vector3(0, 0, -20f);
        CountSlider.numberOfSteps = lotInfo.Quantity + 1;
        UpdateCurrencySelection();
    }

    public void Build(MicrochipSellSlotInfo lotInfo)
    {
       _sellSlotInfo = lotInfo;
       Currency = GetDefaultCurrency();

        if (_bubleSprite != null)
            NGUITools.Destroy(_bubleSprite.gameObject);
        if (_weaponSprite != null)
            NGUITools.Destroy(_weaponSprite.gameObject);

        _weaponSprite = NGUIToolsHelper.AddUISlicedSprite("weapon_ico_2", _weaponIconScale, _weaponIconPosition, gameObject, _depth);
        _weaponSprite.spriteName = lotInfo.IconName;
        _weaponSprite.transform.localPosition = new Vector3(0, 0, -20f);
        CountSlider.numberOfSteps = lotInfo.Quantity + 1;
        UpdateCurrencySelection();
    }

	public void Build (OfficerSellSlotInfo lotInfo)
	{
        _sellSlotInfo = lotInfo;
        Currency = GetDefaultCurrency();
		createBuffDescription(lotInfo.buffs);
		createIcons(lotInfo.BuffConfigs);

        if (_cardCoverSprite != null)
            NGUITools.Destroy(_cardCoverSprite.gameObject);
        string kPath = AstroLordsLocalization.getFormat("cardCoverType_{0}_picture", lotInfo.cardCoverType.ToString());
        _cardCoverSprite = NGUIToolsHelper.AddUISlicedSprite(kPath, new Vector3(77f, 117f, 1f), new Vector3(0, 0, 0), gameObject, 15);
        var kWeaponIcon = NGUIToolsHelper.AddUISprite("weapon_ico_2", _weaponIconScale, _weaponIconPosition, gameObject, 16);
		kWeaponIcon.spriteName = lotInfo.IconName;
        kWeaponIcon.transform.localPosition = new Vector3(0, 15.8f, -20f);

        _clockSlot.SetActive(true);
        // time is read as a Windows file time and converted to local time. The label shows hour,
        // minute and second without zero padding, for example 7:5:3.
        DateTime time = DateTime.FromFileTime(lotInfo.time);
        timeLabel.text = time.Hour.ToString() + ":" + time.Minute.ToString() + ":" + time.Second.ToString();
        CountSlider.numberOfSteps = 0;
        UpdateCurrencySelection();
    }

    public void Build(ArtifactSellSlotInfo lotInfo)
    {
        _sellSlotInfo = lotInfo;
        Currency = GetDefaultCurrency();
        createBuffDescription(lotInfo.buffs);
        createIcons(lotInfo.BuffConfigs);

        if (_cardCoverSprite != null)
            NGUITools.Destroy(_cardCoverSprite.gameObject);
        string kPath = AstroLordsLocalization.getFormat("cardCoverType_{0}_picture", lotInfo.cardCoverType.ToString());
        _cardCoverSprite = NGUIToolsHelper.AddUISlicedSprite(kPath, new Vector3(77f, 117f, 1f), new Vector3(0, 0, 0), gameObject, 15);
        var kWeaponIcon = NGUIToolsHelper.AddUISprite("weapon_ico_2", _weaponIconScale, _weaponIconPosition, gameObject, 16);
        kWeaponIcon.spriteName = lotInfo.IconName;
        kWeaponIcon.transform.localPosition = new Vector3(0, 15.8f, -20f);

        _clockSlot.SetActive(false);
        CountSlider.numberOfSteps = 0;
        UpdateCurrencySelection();
    }

    public void Build(ImproveSellSlotInfo lotInfo)
    {
        // _count starts at 1 here, and SelectedAmountToSell overwrites it from the slider the next
        // time that property is read.
        _count = 1;
        _sellSlotInfo = lotInfo;
        Currency = GetDefaultCurrency();
        createBuffDescription(lotInfo.buffs);
        createIcons(lotInfo.BuffConfigs);

        if (_cardCoverSprite != null)
            NGUITools.Destroy(_cardCoverSprite.gameObject);
        string kPath = AstroLordsLocalization.getFormat("cardCoverType_{0}_picture", lotInfo.cardCoverType.ToString());
        _cardCoverSprite = NGUIToolsHelper.AddUISlicedSprite(kPath, new Vector3(77f, 117f, 1f), new Vector3(0, 0, 0), gameObject, 15);
        var kWeaponIcon = NGUIToolsHelper.AddUISprite("weapon_ico_2", _weaponIconScale, _weaponIconPosition, gameObject, 16);
        kWeaponIcon.spriteName = lotInfo.IconName;
        kWeaponIcon.transform.localPosition = new Vector3(0, 15.8f, -20f);

        _clockSlot.SetActive(false);
        CountSlider.numberOfSteps = 0;
        UpdateCurrencySelection();
    }

    public void Build(ContractSellSlotInfo lotInfo)
    {
        // Contracts get the same footer position and hidden input as card lots, set here directly
        // because no createIcons call is made.
        Footer.transform.localPosition = _footerPosition;
        InputGO.SetActive(false);
        _sellSlotInfo = lotInfo;
        Currency = GetDefaultCurrency();

        iconsParent.SetActive(false);
        bg.spriteName = "contract_icon";
        
        _clockSlot.SetActive(true);
        _clockSlot.transform.localPosition = new Vector3(0, -33f, 1);
        timeLabel.text = lotInfo.contractInfo.getFormatedDelayTime;
        CountSlider.numberOfSteps = 0;
        UpdateCurrencySelection();
    }

	/// <summary>
	/// Adds a name label and a value label for each buff from the prefab objects, one row per buff
	/// with rows 20 units apart. The rows sit at y 22, 2, -18 and so on, with values at x 70 and
	/// names at x 108. Labels are added and never removed, so a second call on the same slot adds
	/// more rows.
	/// </summary>
	private void createBuffDescription(List<BuffInfo> buffs)
	{
		if(buffs == null)
			return;
		
		float offset = 20f;
		for (int i = 0; i < buffs.Count; i++)
		{	
			UILabel nameBuff = NGUITools.AddChild(gameObject, buffDescriptionLabel, false).GetComponent<UILabel>();
			nameBuff.gameObject.transform.localScale = new Vector3(15f, 15f, 1f);
			nameBuff.gameObject.transform.localPosition = new Vector3(108f, 22f - (offset * i),1f);
			nameBuff.text = AstroLordsLocalization.getFormat("predicate_{0}_description", buffs[i].name);
			
			UILabel valueBuff = NGUITools.AddChild(gameObject, buffValueLabel, false).GetComponent<UILabel>();
			valueBuff.gameObject.transform.localScale = new Vector3(15f, 15f, 1f);
			valueBuff.gameObject.transform.localPosition = new Vector3(70f, 22f - (offset * i),1f);
			valueBuff.text = AstroLordsLocalization.getFormat("{0}", buffs[i].getBuffValue);
		}
	}

	/// <summary>
	/// Besides filling the buff icons, this switches the slot to the card layout: it moves the
	/// footer, hides the amount input and background, and shows the icon row. A null list skips all
	/// of this, so the layout stays unchanged.
	/// </summary>
	private void createIcons(List<BuffConfig> data)
	{
		if(data == null)
			return;
		
		Footer.transform.localPosition = _footerPosition;
        InputGO.SetActive(false);
		bg.gameObject.SetActive(false);
		iconsParent.SetActive(true);
		findIcons();
		List<StatisticsConfigInfo> stats = StatisticsConfigInfo.generateStatConfigsByBuffs(data);

		int index = 0;
		foreach (StatisticsConfigInfo info in stats)
		{
			if (string.IsNullOrEmpty(info.icon) == true)
			{
				continue;
			}
			if (index >= _icons.Count)
			{
				break;
			}
			_icons[index].spriteName =  info.icon;
			_icons[index].enabled = true;
			index = Math.Min(index + 1, _icons.Count);
		}
		for (int i = index; i < _icons.Count; i++)
		{
			_icons[i].enabled = false;
		}
    }
	
	private void findIcons()
	{
		GameObject[] icons = GameObjectUtils.recursiveChildsContainsName(iconsParent, "item", true);
		icons = ArrayUtils.sortByString(icons, x => x.name);
		_icons = new List<UISprite>();
		foreach (GameObject go in icons)
		{
			_icons.Add(go.GetComponent<UISprite>());
		}
	}
    
    public void OnButtonAllClick()
    {
        // A slider value of 1 selects the full quantity.
        CountSlider.sliderValue = 1f;    
    }

    public void OnSliderChange()
    {
        if (_sellSlotInfo == null)
            return;
        // Reading this property also recomputes _count and the count label before it returns the
        // copy to be priced.
        var kSellSlotInfo = SelectedAmountToSell;
        UpdateFinalPrice(kSellSlotInfo);
    }

    public SellSlotInfo SelectedAmountToSell 
    {
        get
        {
            if (_sellSlotInfo == null)
                return null;
            // The cast truncates, so Quantity 5 at slider value 0.5 gives 2, not 3.
            _count = (int)(_sellSlotInfo.Quantity * CountSlider.sliderValue);
            Count.text = _count.ToString();
            // A copy is priced so that the stored lot keeps its full quantity; Clone returns a
            // plain SellSlotInfo.
            SellSlotInfo kSellSlotInfo = _sellSlotInfo.Clone();
            kSellSlotInfo.Quantity = _count;
            return kSellSlotInfo;
        }
    }

    /// <summary>
    /// The parameter hides the field of the same name. The price is therefore for whatever lot is
    /// passed in: the full lot from OnEnable, or a partial copy from the slider and currency
    /// handlers.
    /// </summary>
    private void UpdateFinalPrice(SellSlotInfo _sellSlotInfo)
    {
        EntityContainer kPrice = ShopPricesConfig.GetSellToShopPrice(_sellSlotInfo);
        FinalPrice.text = kPrice.GetPriceInCurrency(Currency).ToString();
    }

    /// <summary>
    /// Prefers credits, then deuterium. Tritium is returned whenever neither of those is positive,
    /// even if the tritium price is zero too.
    /// </summary>
    private CurrencyType GetDefaultCurrency()
    {
        var kPrice = _sellSlotInfo.GetPrice();
        if (kPrice.Credits > 0)
            return CurrencyType.CREDITS;
       
        if (kPrice.Deuterium > 0)
            return CurrencyType.DEUTERIUM;

        return CurrencyType.TRITIUM;
    }



    /// <summary>
    /// Lists only currencies with a positive price, in the same credit, deuterium, tritium order as
    /// GetDefaultCurrency. A lot priced at zero in every currency leaves the list empty.
    /// </summary>
    private void UpdateCurrencySelection()
    {
        currencyPopupList.items.Clear();
        EntityContainer kPrice = _sellSlotInfo.GetPrice();
        if (kPrice.Credits > 0)
        {
            currencyPopupList.items.Add(AstroLordsLocalization.getValue("SHOP_CREDIT_TITLE"));
        }
        if (kPrice.Deuterium > 0)
        {
            currencyPopupList.items.Add(AstroLordsLocalization.getValue("SHOP_DEUTERIUM_TITLE")); 
        }
        if (kPrice.Tritium > 0)
        {
            currencyPopupList.items.Add(AstroLordsLocalization.getValue("SHOP_TRITIUM_TITLE"));
        }
    }

    /// <summary>
    /// Matches the chosen entry against the same localized titles that UpdateCurrencySelection
    /// added. It then replaces the currency icon with a new sprite that keeps the old one's scale,
    /// position and depth, and reprices the selected amount. An entry that matches no title leaves
    /// Currency unchanged and an empty sprite name.
    /// </summary>
    private void OnSelectionChange(string item)
    {
        Vector3 kScale = _currencyIconGameObject.transform.localScale;
        Vector3 kPosition = _currencyIconGameObject.transform.localPosition;
        int kDepth = _currencyIconGameObject.GetComponent<UISprite>().depth;

        if (_currencyIconGameObject != null)
            NGUITools.Destroy(_currencyIconGameObject);

        string kIconName = string.Empty;
        if (item.Equals(AstroLordsLocalization.getValue("SHOP_CREDIT_TITLE")))
        {
            kIconName = "credits_ico";
            Currency = CurrencyType.CREDITS;
        }
        else if (item.Equals(AstroLordsLocalization.getValue("SHOP_DEUTERIUM_TITLE")))
        {
            kIconName = "deyteriy_icon-smal";
            Currency = CurrencyType.DEUTERIUM;
        }
        else if (item.Equals(AstroLordsLocalization.getValue("SHOP_TRITIUM_TITLE")))
        {
            kIconName = "tritiy-icon";
            Currency = CurrencyType.TRITIUM;
        }
        
        _currencyIconGameObject = NGUIToolsHelper.AddUISlicedSprite(kIconName, kScale, kPosition, currencyPopupList.gameObject, kDepth).gameObject;
        UpdateFinalPrice(SelectedAmountToSell);
    }
}
