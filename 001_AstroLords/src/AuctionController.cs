/*
 * Drives the auction popup. Init subscribes to the service's auction update event and requests
 * auction data behind the optional waiting overlay. Each reply hides the overlay and assigns the
 * lot list to the model, whose setter notifies bound views. OnClose unsubscribes before the base
 * close, so a closed controller stops receiving updates.
 */
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Auction;
using AstroLords.Generals;
using AstroLords.Services;
using AstroLords.UI;
using System.Collections.Generic;
using UnityEngine;

public class AuctionController : BaseTypeSceneController<AuctionModel, AuctionView>,IPopUpHandler
{
    [SerializeField]
    private WaitingArrowWithBlackout _waiting;

    protected override void Init()
    {
        base.Init();

        AuctionService.OnAuctionUpdate += OnGetAuction;
        UpdateAuction();        
    }

    public void UpdateAuction()
    {
		if(_waiting!=null)
        	_waiting.ShowWaiting();

        AuctionService.instance.GetAuctionData();
    }

    public override void OnClose()
    {
        AuctionService.OnAuctionUpdate -= OnGetAuction;
        base.OnClose();
    }

    public void OnAuctionCloseClick()
    {
        PopUpController.Instance.closePopup();
    }

    private void OnGetAuction(List<LotInfo> lots)
    {
		if(_waiting!=null)
	        _waiting.Hide();

		_model.lots = lots;
    }

    private void onFault(ServiceException exception)
    {
        PopUpController.Instance.showAlertWithMessageKey(exception.ToString());
    }
}
