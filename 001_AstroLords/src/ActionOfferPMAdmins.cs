/*
 * Asks the player to send a private message to the administration. It opens the configured URL
 * when one is set and shows the admin mail popup with a localized title, then listens to two
 * events. Whichever event fires first unsubscribes both handlers and reports the result.
 */
using UnityEngine;
using System;
using AstroLords.InternalMail;

public class ActionOfferPMAdmins : IOfferAction
{
	Action<bool> _onResponse;

	public ActionOfferPMAdmins()
	{}

	public void StartAction(ConfigOffer generalConfig, Action<bool> onResponse)
    {
    	_onResponse = onResponse;
    	var config = (ConfigOfferPMAdmins)generalConfig;

    	if(! string.IsNullOrEmpty(config.URL))
    		URLTools.OpenURL(config.URL);

    	var title = AstroLordsLocalization.getValue(config.PMTitle);

    	MailPopupView.ShowMessageToAdmins(title);
    	MailWriteMessageView.OnDisabled += OnWriteMessageClosed;
    	MailController.OnBeforeMessageSent += OnMessageSent;
    }

    void OnMessageSent(string playerName)
    {
    	Unsubscribe();

    	// The action succeeds only when the message is addressed to the recipient named
    	// ADMINISTRATION.
    	var success = playerName == "ADMINISTRATION";

    	if(_onResponse != null)
    		_onResponse(success);
    }

    void Unsubscribe()
    {
		MailWriteMessageView.OnDisabled -= OnWriteMessageClosed;
    	MailController.OnBeforeMessageSent -= OnMessageSent;
    }

    void OnWriteMessageClosed()
    {
    	// Closing the write view before any message is sent counts as failure.
    	Unsubscribe();

    	if(_onResponse != null)
    		_onResponse(false);
    }
}
