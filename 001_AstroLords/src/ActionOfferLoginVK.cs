/*
 * Keeps the current player name in VK storage under "PlayerName". It reads the stored value first;
 * if the value already equals PlayerModel.CurrPlayerName, it reports success without writing.
 * Otherwise it writes the name and reports whether the write succeeded.
 */
using UnityEngine;
using System;

using AstroLords.Player;

public class ActionOfferLoginVK : IOfferAction
{
    public ActionOfferLoginVK()
    {}

	public void StartAction(ConfigOffer generalConfig, Action<bool> onResponse)
    {
        var config = (ConfigOfferLoginVK)generalConfig;

        StandaloneVKController.GetStorageValue("PlayerName", delegate(bool success, string existingName)
        {
            Debug.Log("existing name = " + existingName);

            if(existingName == PlayerModel.CurrPlayerName)
            {
                if(onResponse != null)
                    onResponse(true);
            }
            else
            {
                StandaloneVKController.SetStorageValue("PlayerName", PlayerModel.CurrPlayerName, delegate(bool success2)
                {
                    if(onResponse != null)
                        onResponse(success2);
                });
            }
        });
    }
}
