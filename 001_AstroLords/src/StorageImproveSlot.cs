/*
 * Shows one stored card or contract in a storage grid and opens the sell popup when it is clicked.
 * Each card Build overload draws a cover sprite and a picture sprite on this object. It then calls
 * findIcons to collect the child sprites under _iconsParent, and createIcons to fill them from the
 * card's buff config. The contract overload instead hides the icon row and shows a clock with the
 * contract delay. OnClick reads whichever model Build stored: a contract only raises an alert, and
 * any other card is wrapped in the matching sell info and passed to the PopupSell popup.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using AstroLords.UI.Shop.Helper;
using AstroLords.Domain;
using AstroLords.Buffs;
using AstroLords.Cards;

public class StorageImproveSlot : UIBuilder
{
	/// <summary>
	/// Set by the card Build overloads; OnClick picks the sell info subclass from this value's
	/// runtime type.
	/// </summary>
	private CardModel _enhancementInfo;
    /// <summary>
    /// Set only by Build(ContractModel); while it is non-null, OnClick shows an alert instead of
    /// opening the sell popup.
    /// </summary>
    private ContractModel _contractInfo;

	public GameObject _iconsParent;
    public UILabel timeLabel;

	private List<UISprite> _icons;
    private readonly Vector3 WeaponIconScale = new Vector3(83f, 77f, 1f);
    private readonly Vector3 WeaponIconPosition = new Vector3(0f, 52f, 0f); 

    public void Build (ArtefactModel item)
    {
        _enhancementInfo = item;
		// The cover goes at depth 5 and the picture sprite at depth 6, so the picture draws over
		// the cover; both are looked up in the enhancement config keyed by the card name.
		NGUIToolsHelper.AddUISlicedSprite(AstroLordsLocalization.getFormat("cardCoverType_{0}_picture", AppFacade.ConfigController.enhancementConfigByKey(item.name).cardCoverType), new Vector3(77f, 117f, 1f), new Vector3(0, 35f, 0), gameObject, 5);
        UISprite kWeaponIcon = NGUIToolsHelper.AddUISprite("weapon_ico_2", WeaponIconScale, WeaponIconPosition, gameObject, 6);
		kWeaponIcon.spriteName = AstroLordsLocalization.getImageFormat("artifacts_{0}_PICTURE", item.name);
		// findIcons must run before createIcons, because createIcons indexes into the _icons list
		// that findIcons rebuilds.
		findIcons();
		createIcons(AppFacade.ConfigController.enhancementConfigByKey(item.name).BuffsConfig);
    }

    public void Build (OfficerModel item)
    {
        _enhancementInfo = item;
		NGUIToolsHelper.AddUISlicedSprite(AstroLordsLocalization.getFormat("cardCoverType_{0}_picture", AppFacade.ConfigController.enhancementConfigByKey(item.name).cardCoverType), new Vector3(77f, 117f, 1f), new Vector3(0, 35f, 0), gameObject, 5);
        UISprite kWeaponIcon = NGUIToolsHelper.AddUISprite("weapon_ico_2", WeaponIconScale, WeaponIconPosition, gameObject, 6);
		kWeaponIcon.spriteName = AstroLordsLocalization.getImageFormat("officers_{0}_PICTURE", item.name);
		findIcons();
		createIcons(AppFacade.ConfigController.enhancementConfigByKey(item.name).BuffsConfig);
    }

    public void Build ( ImproveModel item )
    {
        _enhancementInfo = item;
		NGUIToolsHelper.AddUISlicedSprite(AstroLordsLocalization.getFormat("cardCoverType_{0}_picture", AppFacade.ConfigController.enhancementConfigByKey(item.name).cardCoverType), new Vector3(77f, 117f, 1f), new Vector3(0, 30f, 0), gameObject, 5);
        UISprite kWeaponIcon = NGUIToolsHelper.AddUISprite("weapon_ico_2", WeaponIconScale, WeaponIconPosition, gameObject, 6);
		kWeaponIcon.spriteName = AstroLordsLocalization.getImageFormat("improves_{0}_PICTURE", item.name);
		findIcons();
		createIcons(AppFacade.ConfigController.enhancementConfigByKey(item.name).BuffsConfig);
    }

    public void Build(ContractModel item)
    {
        // Contracts have no buff icons, so the icon row is hidden and _enhancementInfo is left as
        // it was.
        _iconsParent.SetActive(false);
        _contractInfo = item;
        UISprite kWeaponIcon = NGUIToolsHelper.AddUISprite("contract_icon", WeaponIconScale, WeaponIconPosition, gameObject, 6);
        kWeaponIcon.spriteName = "contract_icon";
        NGUIToolsHelper.AddUISprite("clock_icon", WeaponIconScale, new Vector3(-15f, 13f, 0f), gameObject, 6);
        timeLabel.text = item.getFormatedDelayTime;
    }

	/// <summary>
	/// Fills the icon sprites in order, skipping stats without an icon and stopping when the
	/// sprites run out; any unused sprites are disabled. Example: with four sprites and stats whose
	/// icons are a, empty and b, sprites 0 and 1 show a and b, and sprites 2 and 3 are hidden. A
	/// null list returns before anything changes, so the sprites keep their old state.
	/// </summary>
	private void createIcons(List<BuffConfig> data)
	{
        if (data == null)
            return;

        List<StatisticsConfigInfo> stats = StatisticsConfigInfo.generateStatConfigsByBuffs(data);

		int index = 0;
		foreach (StatisticsConfigInfo info in stats)
		{
			if (string.IsNullOrEmpty(info.icon) )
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
		// Sorting by name makes createIcons fill the sprites in the order of the child object
		// names, not in hierarchy order.
		GameObject[] icons = GameObjectUtils.recursiveChildsContainsName(_iconsParent, "item", true);
		icons = ArrayUtils.sortByString(icons, x => x.name);
		_icons = new List<UISprite>();
		foreach (GameObject go in icons)
		{
			_icons.Add(go.GetComponent<UISprite>());
		}
	}

    public void OnClick()
    {
        if (_contractInfo != null)
        {
            PopUpController.Instance.showAlertWithMessageKey("contracts cant be sold");
            return;
        }

        // Stays null if the stored card is none of the three types, and that null is then passed
        // to the popup.
        SellSlotInfo item = null;
        if (_enhancementInfo is ArtefactModel)
        {
            item = new ArtifactSellSlotInfo(_enhancementInfo);
        }
        else if (_enhancementInfo is OfficerModel)
        {
            item = new OfficerSellSlotInfo(_enhancementInfo);
        }
        else if (_enhancementInfo is ImproveModel)
        {
            item = new ImproveSellSlotInfo(_enhancementInfo);
        }
        AppFacade.PopUpController.showPopUpWithData("PopupSell", item);
    }
}
