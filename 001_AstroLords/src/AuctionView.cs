/*
 * Exposes the popup's objects to the base view; Show opens the auction popup only once the science
 * storage reports auction studied, and otherwise shows an alert instead.
 */
using AstroLords.Services;
using System;
using UnityEngine;

[System.Serializable]
public class AuctionView :BaseView
{
    public GameObject[] auctionObjects;

    public override void Dealloc()
    {
    }

    public override GameObject[] getViewObjects
    {
        get { return auctionObjects; }
    }

    public static void Show()
    {
        var storege = ScienceService.instance.Storage;

        if (!storege.IsScienceStudied("auction", 1))
        {
            PopUpController.Instance.showAlertWithMessageKey("AUCTION_NOT_ENABLED");
            return;
        }

        PopUpController.Instance.showPopUp("Auction/AuctionPopup");
    }
}
