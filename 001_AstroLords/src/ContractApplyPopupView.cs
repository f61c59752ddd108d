/*
 * Confirmation popup for applying a contract to an officer. Show opens the popup with the contract
 * as data and then calls Init. Init builds two display-only slot views from the same prefab, one
 * for the contract and one for the officer, and writes the prompt text. Apply closes the popup and
 * sends the request with the stored base and captain ids.
 */
using AstroLords.Shop;
using AstroLords.Base.Buildings;
using AstroLords.Base.Views;
using AstroLords.Player;
using UnityEngine;
using AstroLords.Cards;

public class ContractApplyPopupView : MonoBehaviour
{
	[SerializeField] ShopSlotView _identifiableItemPrefab;
	[SerializeField] UILabel _applyText;
	[SerializeField] Transform _contractsParent;
	[SerializeField] Transform _officersParent;
	[SerializeField] Color _officerNameColor;

	ShopSlotView _contractView;
	ShopSlotView _officerView;
	ContractModel _contract;
	OfficerModel _officer;

	private long _baseId, _capId;

	public static void Show(ContractModel contract, OfficerModel officer, long baseId, long capId)
	{
		var popup = PopUpController.Instance.showPopUpWithData ("Hangar/PopupContractApply", contract);
		var cas = popup.GetComponent<ContractApplyPopupView> ();
		cas.Init (contract, officer, baseId, capId);
	}

	private void Init(ContractModel contract, OfficerModel officer, long baseId, long capId)
	{
		_baseId = baseId;
		_capId = capId;

		transform.localScale = Vector3.one;
		_contract = contract;
		_officer = officer;

		// Views left from an earlier Init on the same popup object are destroyed, so repeated
		// calls do not stack slots.
		if (_contractView != null) 
		{
			Destroy (_contractView.gameObject);
		}

		if (_officerView != null) 
		{
			Destroy (_officerView.gameObject);
		}

		// Present contract (presented in Active contracts)
		_contractView = ClassUtils.Instantiate(_identifiableItemPrefab, false) as ShopSlotView;
		_contractView.transform.parent = _contractsParent;
		_contractView.transform.localScale = Vector3.one;
		_contractView.transform.localPosition = Vector3.zero;
		_contractView.Init(new ShopCardLot(contract, false), false, null, null);
		// The collider is turned off, so the slot shows the card without reacting to clicks.
		_contractView.collider.enabled = false;

		// Present applying officer (slot from officer inventory)
		_officerView = ClassUtils.Instantiate(_identifiableItemPrefab, false) as ShopSlotView;
		_officerView.transform.parent = _officersParent;
		_officerView.transform.localScale = Vector3.one;
		_officerView.transform.localPosition = Vector3.zero;
		_officerView.Init(new ShopCardLot(officer, false), false, null, null);
		_officerView.collider.enabled = false;

		// The officer title is wrapped in NGUI colour markup, [RRGGBB] to open and [-] to close,
		// built from the serialized colour.
		_applyText.text =string.Format("{0} [{1}]{2}[-]", AstroLordsLocalization.getValue("HANGAR_USE_IT_CONTRACT_TITLE"), NGUITools.EncodeColor(_officerNameColor), officer.title);
	}

	public void OnApplyPressed()
	{
		Close();


		// The callback passed is null, so nothing here reacts to the server's answer.
		StarbaseController.SendApplyContract(_officer.id, _contract.id, _baseId, PlayerModel.CurrPlayer.Id, _capId, null);
	}

	public void Close()
	{
		PopUpController.Instance.closePopup();
	}
}
