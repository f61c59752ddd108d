/*
 * Popup showing a rendered hangar model of the common and the premium ship tied to a skill, with
 * tabs to switch between them and battle stats for each. Init derives both ship types from the
 * skill name, loads their hangar prefabs and builds a stats model for each with empty weapon
 * lists. It then selects the tab matching the lord's premium state and decides whether the
 * buy-premium button appears. Each tab handler syncs its tab, replaces the rendered ship and shows
 * the matching stats.
 */
using UnityEngine;
using AstroLords.Player;
using Assets.Scripts.Base;
using AstroLords.Domain;

public class ZoomedShipPopup : MonoBehaviour
{
	[SerializeField] RenderedObjectTexture _shipTexture;
	[SerializeField] UITab _commonTabButton;
	[SerializeField] UITab _premiumTabButton;
	[SerializeField] BuyPremiumShipButton _buyPremiumShipButton;

	Transform _commonShipPrefab;
	Transform _premiumShipPrefab;

	ShipModel _shipModel;
	ShipModel _premiumShipModel;

	SkillInfo _skill;

	[SerializeField] ShipBattleStatsView _battleStats;

	#region STATIC METHODS


	public static void Show(SkillInfo skill, long lordId, EntityType lordType)
	{
		GameObject popupObject = PopUpController.Instance.showPopUp("Hangar/ZoomedShipPopup");
		ZoomedShipPopup popup = popupObject.GetComponent<ZoomedShipPopup>();
		popup.Init(skill, lordId, lordType);
	}

	#endregion

	#region PRIVATE_METHODS

	private void Init(SkillInfo skill, long lordId, EntityType lordType)
	{
		ShipType standartShipType = SkillNameToShipType(skill.Name, false);
		ShipType premiumShipType = SkillNameToShipType(skill.Name, true);

		_skill = skill;

		_commonShipPrefab = CommonResourceContainer.GetHangarShipPrefab(standartShipType).transform;
		_premiumShipPrefab = CommonResourceContainer.GetHangarShipPrefab(premiumShipType).transform;

		// Both models use the shown base and player ids, while the premium check below looks the
		// lord up among the current player's lords.
		_shipModel = new ShipModel(standartShipType, BaseView2.ShownBaseId, lordId, BaseView2.ShownPlayer.Id, lordType, 0, new System.Collections.Generic.List<ShipWeaponInfo>(), new System.Collections.Generic.List<ShipWeaponInfo>());
		_premiumShipModel = new ShipModel(premiumShipType, BaseView2.ShownBaseId, lordId, BaseView2.ShownPlayer.Id, lordType, 0, new System.Collections.Generic.List<ShipWeaponInfo>(), new System.Collections.Generic.List<ShipWeaponInfo>());

		OnCommonTabPressed(null);
		
		LordInfo lord = PlayerModel.CurrPlayer.GetGeneralById(lordId, false);
		// When that lord is not found, the ship is treated as common.
		bool isPremium = (lord != null ? lord.IsShipPremiumByInd(skill.GetConfig().SkillIndInTree) : false);
		if (isPremium)
		{
			OnPremiumTabPressed(null);
		}
		else
		{
			OnCommonTabPressed(null);
		}
		SetDescription(isPremium);
		
		if (!isPremium)
		{
			// The buy button appears only for a common ship whose pilot skill of this name the
			// lord has learned to level 1 or higher.
			if (lord != null && lord.GetSkill(TreeSkillCategory.PILOT, skill.Name).Level > 0) 
			{
				_buyPremiumShipButton.gameObject.SetActive(true);
				_buyPremiumShipButton.UpdateAccessibility(skill);
			}
			else
			{
				_buyPremiumShipButton.gameObject.SetActive(false);
			}
		}
		else
		{
			_buyPremiumShipButton.gameObject.SetActive(false);
		}
	}

	private ShipType SkillNameToShipType(string skillName, bool isPremium)
	{
		// The ship number is the skill name's last character: a name ending in 3 gives type 3, or
		// 103 for premium. A last character that is not a digit makes int.Parse throw.
		int shipNumber = int.Parse(skillName[skillName.Length -1].ToString());

		if (isPremium)
		{
			return (ShipType)(shipNumber + 100);
		}
		else
		{
			return (ShipType)shipNumber;
		}
	}

	private void SetDescription(bool isPremium)
	{
		ShipModel model = isPremium ? _premiumShipModel : _shipModel;
		_battleStats.Show(model);
	}

	#endregion

	#region PUBLIC_METHODS

	public void OnClosePressed(GameObject sender)
	{
		_shipTexture.Hide();
		PopUpController.Instance.closePopup();
	}

	public void OnCommonTabPressed(GameObject sender)
	{
		_commonTabButton.SyncOnClick();
		_shipTexture.Hide();
		_shipTexture.Show(_commonShipPrefab);
		SetDescription(false);
	}

	public void OnPremiumTabPressed(GameObject sender)
	{
		_premiumTabButton.SyncOnClick();
		_shipTexture.Hide();
		_shipTexture.Show(_premiumShipPrefab);
		SetDescription(true);
	}

	#endregion

	void OnDisable()
	{ 
	}
}
