/*
 * Fills a grid with the cards, skills and sciences whose buffs relate to the shown base, then
 * shows how many entries it made. Each time the panel is enabled, it destroys the previous views
 * and adds card slots for officers, improves and artefacts, both those stored on the shown
 * starbase and those equipped on lords stationed there. It then adds skill slots for those lords'
 * leadership skills and for studied sciences. Card and skill buffs qualify through IsOnThisBase,
 * and science buffs through IsScienceBuff. Pressing a card slot opens the shop info popup for its
 * lot.
 */
using UnityEngine;
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.Shop;

public class ImprovementsPanel : MonoBehaviour 
{
	[SerializeField]
	private UILabel _countLabel;

	[SerializeField]
	private UIGrid _identifiablesGrid;

	[SerializeField]
	private StarBaseStatItem _itemPrefab;

	[SerializeField]
	private StorageSlotView _cardPrefab;

	[SerializeField]
	private SkillSlot _skillSlotPrefab;

	/// <summary>
	/// Substring that IsOnThisBase looks for in buff names; both strings are reassigned at the
	/// start of each rebuild.
	/// </summary>
	private string baseBuff;
	 private string scienceBuff;


	/// <summary>
	/// Views spawned by the last rebuild. They are destroyed and the list cleared before the next
	/// rebuild, and its count is what the label shows.
	/// </summary>
	private readonly List<GameObject> _identifiableItemViews = new List<GameObject>();
	
	// Use this for initialization
	void Start () 
	{


	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	/// <summary>
	/// The grid is rebuilt each time the panel becomes active, so it reflects the base shown at
	/// that moment; nothing refreshes it while it stays enabled.
	/// </summary>
	void OnEnable()
	{
		UpdateIdentifiables();
	}

	void OnDisable()
	{
	
	}

	private void UpdateIdentifiables()
	{

		baseBuff = "/BASE_ID/${BASE_ID}/";
		scienceBuff = "/BASE_ID/*/BUILDING_ID/";
		// Old views are destroyed first, so enabling the panel again does not stack duplicates.
		foreach (GameObject item in _identifiableItemViews) 
		{
			Destroy(item);
		}	
		_identifiableItemViews.Clear();
		
		// Cards stored on the shown starbase come first. Each card's buffs come from the
		// enhancement config looked up by the card's name.
		foreach (OfficerModel officer in BaseView2.ShownBase.Starbase.CardsHolder.GetOfficers())
		{
			foreach (var buffInfo in AppFacade.ConfigController.enhancementConfigByKey(officer.name).buffs)
			{
				if (IsOnThisBase(buffInfo))
				{
					// break keeps one view per card even when several of its buffs match.
					StorageSlotView item = NGUITools.AddChild(_identifiablesGrid.gameObject,_cardPrefab.gameObject, false).GetComponent<StorageSlotView>();
					item.Init(new ShopCardLot(officer,false), false, null, OnCardPressed);
					_identifiableItemViews.Add(item.gameObject);
					break;
				}
			}
		}

		foreach (ImproveModel improve in BaseView2.ShownBase.Starbase.CardsHolder.GetImproves())
		{
			foreach (var buffInfo in AppFacade.ConfigController.enhancementConfigByKey(improve.name).buffs)
			{
				if (IsOnThisBase(buffInfo))
				{
					StorageSlotView item = NGUITools.AddChild(_identifiablesGrid.gameObject, _cardPrefab.gameObject,false).GetComponent<StorageSlotView>();
					item.Init(new ShopCardLot(improve,false), false, null, OnCardPressed);
					_identifiableItemViews.Add(item.gameObject);
					break;
				}
			}
		}
		
		foreach (ArtefactModel artefact in BaseView2.ShownBase.Starbase.CardsHolder.GetArtifacts())
		{
			foreach (var buffInfo in AppFacade.ConfigController.enhancementConfigByKey(artefact.name).buffs)
			{
				if (IsOnThisBase(buffInfo))
				{
					StorageSlotView item = NGUITools.AddChild(_identifiablesGrid.gameObject, _cardPrefab.gameObject,false).GetComponent<StorageSlotView>();
					item.Init(new ShopCardLot(artefact,false), false, null, OnCardPressed);
					_identifiableItemViews.Add(item.gameObject);
					break;
				}
			}
		}

		foreach (LordInfo lord in BaseView2.ShownPlayer.OwnLordsArray)
		{
			// Next come cards equipped on lords stationed at the shown base; lords anywhere else
			// are skipped.
			if(lord.position.Type == BaseLordLocation.LordsPositionType.BASE && lord.position.BaseId == BaseView2.ShownBaseId)
			{
				foreach (OfficerModel officer in lord.officers)
				{
					foreach (var buffInfo in AppFacade.ConfigController.enhancementConfigByKey(officer.name).buffs)
					{
						if (IsOnThisBase(buffInfo))
						{
							StorageSlotView item = NGUITools.AddChild(_identifiablesGrid.gameObject, _cardPrefab.gameObject,false)                                    .GetComponent<StorageSlotView>();
							item.Init(new ShopCardLot(officer,false), false, null, OnCardPressed);
							_identifiableItemViews.Add(item.gameObject);
							break;
						}
					}
				}

				foreach (ImproveModel improve in lord.improves)
				{
					foreach (var buffInfo in AppFacade.ConfigController.enhancementConfigByKey(improve.name).buffs)
					{
						if (IsOnThisBase(buffInfo))
						{
							StorageSlotView item = NGUITools.AddChild(_identifiablesGrid.gameObject, _cardPrefab.gameObject,false).GetComponent<StorageSlotView>();
							item.Init(new ShopCardLot(improve,false), false, null, OnCardPressed);
							_identifiableItemViews.Add(item.gameObject);
							break;
						}
					}
				}
				
				foreach (ArtefactModel artifact in lord.artefacts)
				{
					foreach (var buffInfo in AppFacade.ConfigController.enhancementConfigByKey(artifact.name).buffs)
				
					{
						if (IsOnThisBase(buffInfo))
						{
							StorageSlotView item = NGUITools.AddChild(_identifiablesGrid.gameObject, _cardPrefab.gameObject,false).GetComponent<StorageSlotView>();
							item.Init(new ShopCardLot(artifact,false), false, null, OnCardPressed);
							_identifiableItemViews.Add(item.gameObject);
							break;
						}
					}
				}

				foreach (var skill in lord.leadershipSkills.skills)
				{
					foreach (var buffInfo in skill.Buffs)
					{

						// Unlike the card loops, this one has no break: a skill gets one slot per
						// matching buff, so a skill with two matching buffs is shown and counted
						// twice.
						if (IsOnThisBase(buffInfo))
						{
                            SkillSlot item = NGUITools.AddChild(_identifiablesGrid.gameObject, _skillSlotPrefab.gameObject, false).GetComponent<SkillSlot>();
							item.Init(skill);
							_identifiableItemViews.Add(item.gameObject);
						}
					}
				}

			}

		}

        List<ScienceInfo> scienceinfo = new List<ScienceInfo>();
        // Finally, each studied science (level above 0) gets one skill slot if any of its
        // current-level buffs passes IsScienceBuff.
        scienceinfo.AddRange(ScienceService.instance.Storage.allSciences);

        foreach (var scince in scienceinfo)
        {
            if (scince.level > 0)
            {
                foreach (var buffInfo in scince.currentLevelConfig.buffs)
                {

                    if (IsScienceBuff(buffInfo))
                    {
                        SkillSlot item = NGUITools.AddChild(_identifiablesGrid.gameObject, _skillSlotPrefab.gameObject, false).GetComponent<SkillSlot>();
                        item.Init(scince);
                        _identifiableItemViews.Add(item.gameObject);
                        break;
                    }
                }
            }
        }
		// Reposition lays out the grid at once, and repositionNow asks NGUI to lay it out again on
		// its next update.
		_identifiablesGrid.Reposition();
		_identifiablesGrid.repositionNow = true;
		
		// The count is the number of spawned views, including any repeated skill slots.
		_countLabel.text = _identifiableItemViews.Count.ToString();
    }


    private void OnCardPressed(ShopLot lot)
    {
        ShopItemInfoPopup.ShowInfoPopup(lot);
    }

    /// <summary>
    /// Case-sensitive substring test of the buff name against the literal text stored in baseBuff.
    /// </summary>
    private bool IsOnThisBase(BuffInfo info)
    {

        if (info.name.Contains(baseBuff))
        {
           
            return true;
        }
      
        return false;
    }
    private bool IsScienceBuff(BuffInfo info)
    {
        // Returns true when the buff name contains any predicate listed for the PRODUCTION buff
        // type; the dictionary indexer throws if that key is missing.
        foreach (var type in StatisticsConfigInfo.BuffTypeNameToType["PRODUCTION"].predicates)
        {
          
            if (info.name.Contains(type))
            {
                return true;
            }
        }
        return false;
        
    }
    
	
}
