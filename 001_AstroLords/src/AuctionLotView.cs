/*
 * Popup for bidding on a single auction lot. Init works out the current bet, the bid step, the
 * minimum bid (current bet plus one step) and the maximum (the player's credits). It then links
 * the slider and the plus/minus buttons through SetBet, which keeps _bid inside those bounds.
 * ConfirmBet sends the bid with a waiting indicator and closes the popup in the service callback.
 * Update refreshes the countdown every frame.
 */
using System;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;
using AstroLords.Domain.Auction;
using AstroLords.Player;
using AstroLords.Services;

public class AuctionLotView : MonoBehaviour
{
	[SerializeField]
	private UILabel _tritiumCount;
	[SerializeField]
	private AvatarView _lastBuyer;
	[SerializeField]
	private GameObject _noBuyerParent;
	[SerializeField]
	private UILabel _expirationTime;
	[SerializeField]
	private UILabel _totalLastPrice;
	[SerializeField]
	private UILabel _lastPricePerOne;
	[SerializeField]
	private UILabel _newTotalPrice;
	[SerializeField]
	private UISlider _betSlider;
	[SerializeField]
	private WaitingArrowWithBlackout _makeBetWaiting;
	[SerializeField]
	private PlusMinusBehaviourWithAcceleration _plusMinusButtons;

	private LotInfo _lot;

	private int _bid;
	private int _minBid;
	private int _maxBid;
	private int _bidStep;

	/// <summary>
	/// Set while SetBet moves the slider itself, so OnSliderChanged does not feed the change back
	/// into SetBet.
	/// </summary>
	private bool _programaticalChanges;

	public static void Show(LotInfo lot)
	{
		AuctionLotView instance = PopUpController.Instance.showPopUp ("Auction/AuctionLotPopup").GetComponent<AuctionLotView> ();
		instance.Init (lot);
	}

	private void Init(LotInfo lot)
	{
		_lot = lot;

		_tritiumCount.text = lot.tritiy.ToString ();

		int currentBet;
		if (lot.lastBid == null) {
			_lastBuyer.gameObject.SetActive (false);
			_noBuyerParent.SetActive (true);

			currentBet = lot.initionalCost;
		} else {
			_lastBuyer.gameObject.SetActive (true);
			_lastBuyer.SetUser (lot.lastBid.participant.Name);
			_noBuyerParent.SetActive (false);

			currentBet = lot.lastBid.bid;
		}

		// Integer division, e.g. a bet of 1000 on 50 tritium shows 20 per unit.
		int currentPrice = currentBet / lot.tritiy;
		
		// For example, a bet of 1000 and minBidStep 10 give a step of 100, a minimum bid of 1100
		// and, with 2000 credits, ceil(900/100) - 1 = 8 slider steps.
		_bidStep = currentBet / _lot.minBidStep;
		_minBid = currentBet + _bidStep;
		_maxBid = PlayerModel.CurrPlayer.EntitiesCount(EntityType.Credits);
		_betSlider.numberOfSteps = Mathf.Max(0, Mathf.CeilToInt((float)(_maxBid - _minBid) / _bidStep) - 1);

		UpdateExpiration();

		_totalLastPrice.text = currentBet.ToString();
		_lastPricePerOne.text = currentPrice.ToString();

		// The first callback raises the bid by delta steps and the second lowers it; both go
		// through SetBet's clamping.
		_plusMinusButtons.Subscribe (delta => SetBet (_bid + _bidStep * delta), delta => SetBet (_bid - _bidStep * delta));

		SetBet (currentBet + _bidStep);
	}

	private void SetBet(int bid)
	{
		// A bid at or below the lot's starting cost is ignored and _bid keeps its earlier value.
		if (bid <= _lot.initionalCost)
			return;
		// The bid is kept between the minimum bid and the player's credits.
		_bid = Mathf.Clamp (bid, _minBid, Mathf.Max (_minBid, _maxBid));

		_programaticalChanges = true;
		// Maps _bid back to a slider position. With the example above, a bid of 1100 gives 0/9 =
		// 0.
		_betSlider.sliderValue = (float)((_bid - _minBid) / _bidStep) / (_betSlider.numberOfSteps + 1);
		_newTotalPrice.text = _bid.ToString ();
		_programaticalChanges = false;
	}

	public void OnSliderChanged()
	{
		if (_programaticalChanges)
			return;
		// Inverse of SetBet's mapping: with 8 steps, sliderValue 1 gives 9 steps, so the bid
		// becomes 1100 + 900 = 2000 and is clamped to the credits.
		int sliderValue = Mathf.RoundToInt ((_betSlider.numberOfSteps + 1) * _betSlider.sliderValue);
		SetBet (_minBid + sliderValue * _bidStep);
	}

	public void ConfirmBet()
	{
		// When even the minimum bid exceeds the player's credits, an alert is shown and no bid is
		// sent.
		if (_minBid > _maxBid) {
			PopUpController.Instance.showAlertWithMessageKey (AppGlobalConstants.ErrorCodes.NotEnoughCredits);
			return;
		}
		_makeBetWaiting.ShowWaiting ();
		
		AuctionService.instance.MakeBid (_lot, _bid, () => {
			_makeBetWaiting.Hide();
			PopUpController.Instance.closePopup();
		});
	}

	public void OnClosePressed()
	{
		PopUpController.Instance.closePopup ();
	}

	void Update()
	{
		UpdateExpiration ();
	}

	private void UpdateExpiration()
	{
		// The countdown is the lot's expiry minus the current server tick, formatted with three
		// parts.
		_expirationTime.text = (_lot.expireAt - AppGlobalVariables.ServerTick).ToDayHourMinutesSecondsString(3);
	}
}
