/*
 * Skill details popup for a lord's skill tree. DataHasChanged receives the skill and a
 * premium-ship flag computed by Show. It records itself as Instance so the static Close can reach
 * it. It then fills the title, icon, current and next level texts, required points, requirement
 * hints and button states. Pilot skills describe ship buffs and other skills use level
 * descriptions; skills with a ship config also get the premium and zoom buttons. Learning shows a
 * waiting overlay, sends the request and closes the popup when the answer arrives.
 */
using UnityEngine;
using System.Collections.Generic;
using AstroLords.Player;
using AstroLords.Base.Buildings;
using AstroLords.Representation;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Generals;
using AstroLords.Domain;
using Battle;

public class SkillInfoView : Popup2Parameters<SkillInfo, bool>
{	[SerializeField] UISprite _icon;	[SerializeField] UILabel _title;	[SerializeField] UILabel _description;	[SerializeField] UIDraggablePanel _descriptionPanel;	[SerializeField] UILabel _currLevelAndTotal;	[SerializeField] UILabel _currLevel;	[SerializeField] UILabel _nextLevel;	[SerializeField] UILabel _nextLevelTitle;	[SerializeField] UILabel _requiredPoints;	[SerializeField] GameObject _requiredPointsParent;	[SerializeField] UILabel _currLevelBuffs;	[SerializeField] UIDraggablePanel _currLevelDraggable;	[SerializeField] UILabel _nextLevelBuffs;	[SerializeField] UIDraggablePanel _nextLevelDraggable;	[SerializeField] UILabel _requiredSkill;	[SerializeField] GameObject _requiredBackground;	[SerializeField] UIButton _learnButton;	[SerializeField] TwoButtonsOrOneInCenter _learnUpgradeButtonsRow;	[SerializeField] BuyPremiumShipButton _buyPremiumButton;
	[SerializeField] GameObject _footer;
	[SerializeField] string _levelKey;
	[SerializeField] WaitingArrowWithBlackout _learnWaiting;
	[SerializeField] GameObject _zoomButton;
	[SerializeField] List<GameObject> _hideOnNotOwnCap;

	private SkillInfo _skill;
	public static SkillInfoView Instance { get; private set; }

	public static void Close()
	{
		// Close does nothing when no popup has been shown yet or the last one is inactive, so
		// callers may invoke it whether or not the popup is open.
		if (Instance == null)
		{
			return;
		}
		
		if (!Instance.gameObject.activeInHierarchy)
		{
			return;
		}

		PopUpController.Instance.closePopup();
	}

	protected override void DataHasChanged(SkillInfo skill, bool isPremiumShip)
	{
		Instance = this;
		transform.localScale = Vector3.one;
		_skill = skill;
		
		// A skill counts as fully learned when its level equals the number of configured levels,
		// e.g. 3 of 3.
		bool isFullyLearned = skill.Level == skill.GetConfig().Levels.Count;
		var btns = _learnButton.GetComponents<UIButton>();
		foreach(var btn in btns)
			btn.isEnabled = skill.IsLearnable;
		bool allowEquipping = skill.lord.EquippingAllowed;
		if(_learnUpgradeButtonsRow != null)
		{
			// The row shows its second button only for pilot skills, and the whole row is hidden
			// when the lord does not allow equipping.
			_learnUpgradeButtonsRow.SetVisible(true, skill.GetConfig().Category == TreeSkillCategory.PILOT);
			_learnUpgradeButtonsRow.gameObject.SetActive(allowEquipping);
		}
		if(_currLevelAndTotal != null)
			_currLevelAndTotal.text = string.Format("{0}/{1}", skill.Level, skill.GetConfig().Levels.Count);
		_currLevel.text = skill.Level.ToString();
		
		_title.text = _skill.GetLocalizedTitle();
		_description.text = _skill.GetDescription;
		if(_descriptionPanel != null)
			_descriptionPanel.ResetPosition();

		// The premium icon and premium buffs apply only to pilot skills; other categories ignore
		// the flag.
		bool isPremiumShaLocal = (isPremiumShip && _skill.GetConfig().Category == TreeSkillCategory.PILOT);
		_icon.spriteName = _skill.GetLocalizedPicName(isPremiumShaLocal);

		SkillConfigInfo config = skill.GetConfig();
		SkillLevelConfigInfo currConfig = skill.currLevelConfig;
		SkillLevelConfigInfo nextConfig = skill.nextLevelConfig;
		
		// A missing current-level config means level zero, and a missing next-level config means
		// the top level; each case gets its own fixed description.
		if(currConfig != null)
		{
			if(skill.Category != TreeSkillCategory.PILOT)
				_currLevelBuffs.text = config.GetLevelLocalizedDescription(currConfig.Level);
			else
				_currLevelBuffs.text = currConfig.GetLocalizedBuffsForShip(isPremiumShaLocal, config.ShipConfig);
		}
		else
		{
			_currLevelBuffs.text = config.GetZeroLevelLocalizedDescription();
		}
		
		if(_currLevelDraggable != null)
			_currLevelDraggable.ResetPosition();
		
		if(nextConfig != null)
		{
			if(skill.Category != TreeSkillCategory.PILOT)
				_nextLevelBuffs.text = config.GetLevelLocalizedDescription(nextConfig.Level);
			else
				_nextLevelBuffs.text = nextConfig.GetLocalizedBuffsForShip(isPremiumShaLocal, config.ShipConfig);
		}
		else
		{
			_nextLevelBuffs.text = config.GetFullyUpgradedLocalizedDescription();
		}
		
		if(_nextLevelDraggable != null)
			_nextLevelDraggable.ResetPosition();
		
		if(!isFullyLearned)
		{
			_nextLevel.text = (skill.Level + 1).ToString();
			
			// nextLevelConfig is read only on this branch, where the level is below the maximum.
			_requiredPoints.text = skill.nextLevelConfig.skillPoints.ToString();
			if(_requiredPointsParent != null)
				_requiredPointsParent.SetActive(true);
			_nextLevelTitle.gameObject.SetActive(true);
			_footer.SetActive(true);
		}
		else
		{
			_nextLevel.text = string.Empty;

			_requiredPoints.text = string.Empty;
			if(_requiredPointsParent != null)
				_requiredPointsParent.SetActive(false);
			_nextLevelTitle.gameObject.SetActive(false);
			_footer.SetActive(false);
		}

		if(config.ShipConfig == null)								// If it belongs to captain
		{
			_buyPremiumButton.gameObject.SetActive(false);
			if(_zoomButton != null)
				_zoomButton.SetActive(false);
		}
		else														// The skill is for ship
		{
			_buyPremiumButton.UpdateAccessibility(_skill);
			_buyPremiumButton.gameObject.SetActive(true);
			if(_zoomButton != null)
				_zoomButton.SetActive(true);
		}

		string requiredString = string.Empty;
		SkillInfo notLearnedRequiredSkill = skill.NotLearnedRequiredSkillForNextLevel;
		SkillInfo requiredSkill = skill.RequiredSkillForNextLevel;
		if(requiredSkill != null)
		{
			string requiredNameLocalized = requiredSkill.GetLocalizedTitle();
			// The requirement text is red while the required skill is still unlearned and white
			// once it is met.
			string highlightColor = notLearnedRequiredSkill != null ? "FF0000" : "FFFFFF";

			requiredString = string.Format("[{3}]{0}, {2}{1}[-]", requiredNameLocalized, requiredSkill.Level, AstroLordsLocalization.getValue(_levelKey), highlightColor);
		}

		int dreadnoughtCount = 0;
		// Counts the current player's own lords whose ship is already a dreadnought.
		foreach(var item in PlayerModel.CurrPlayer.OwnLords)
		{
			if(ShipBase.IsDreadnought(item.ship.shipType))
			{ 
				dreadnoughtCount ++;
			}
		}

		bool dreadnoughtAdded = false;
		// Only an unlearned skill whose ship is a dreadnought adds the warning. The prospective
		// ship is counted too: a player who already owns one reaches 2 and the warning turns red,
		// while a first dreadnought stays at 1 and white.
		if(_skill.Level == 0 && _skill.GetConfig().ShipConfig != null && ShipBase.IsDreadnought(_skill.GetConfig().ShipConfig.DefaultShipType))
		{
			dreadnoughtCount++;
			dreadnoughtAdded = true;
		} 
			
		bool onlyOneDreadnought = dreadnoughtCount > 1;
		if(dreadnoughtAdded)
		{
			requiredString += string.Format(" [{1}]{0}[-]", AstroLordsLocalization.getValue("ONLY_ONE_DREADNOUGHT_PER_PLAYER"), onlyOneDreadnought?"FF0000":"FFFFFF");
		}
				
		if(!string.IsNullOrEmpty(requiredString))
		{
			_requiredSkill.gameObject.SetActive(true);
			if(_requiredBackground != null)
				_requiredBackground.gameObject.SetActive(true);
			_requiredSkill.text = requiredString;
		}
		else
		{
			_requiredSkill.gameObject.SetActive(false);
			if(_requiredBackground != null)
				_requiredBackground.gameObject.SetActive(false);
		}
						
		// These objects are visible only when the lord allows equipping, matching the learn row.
		foreach(var go in _hideOnNotOwnCap)
		{
			go.SetActive(allowEquipping);
		}
	}

	public void OnClosePressed(GameObject sender)
	{
		PopUpController.Instance.closePopup ();
	}

	private void OnLearnPressed(GameObject sender)
	{
		_learnWaiting.ShowWaiting();
		// The skill is fetched again from its lord and replaces the stored one when the levels
		// differ, so the request carries the current level.
		int lvl = _skill.lord.GetSkill(_skill.Category, _skill.Name).Level;
		if (lvl != _skill.Level)
			_skill = _skill.lord.GetSkill(_skill.Category, _skill.Name);
		GeneralController.LearnSkill(_skill, _skill.lord, onResponse);
	}

	void onResponse(bool success)
	{
		// The popup closes whether or not the request succeeded.
		_learnWaiting.Hide();
		PopUpController.Instance.closePopup();
	}

	public void ShowZoomedShipPopup(GameObject sender)
	{
		if (!AppGlobalVariables.UseDLC)
			ZoomedShipPopup.Show(_skill, _skill.lord.Id, _skill.lord.type);
	}
	
	public static void Show(SkillInfo skill, LordInfo lord)
	{
		// The premium flag comes from the lord's premium state at this skill's index in the tree.
		ShowPopup2Parameters("Hangar/SkillInfoPopup", skill, lord.IsShipPremiumByInd(skill.GetConfig().SkillIndInTree));
	}
}
