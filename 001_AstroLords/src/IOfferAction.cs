/*
 * Starts an action for a ConfigOffer and answers with a bool through the onResponse callback.
 */
using System;

public interface IOfferAction
{
	void StartAction(ConfigOffer config, Action<bool> onResponse);
}
