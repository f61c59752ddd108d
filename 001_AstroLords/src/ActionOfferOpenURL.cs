/*
 * Runs an OpenURL offer by opening the URL from its ConfigOfferOpenURL config, then reports
 * success to the optional callback.
 */
using System;

public class ActionOfferOpenURL : IOfferAction
{
    public void StartAction(ConfigOffer generalConfig, Action<bool> onResponse)
    {
        var config = generalConfig as ConfigOfferOpenURL;
        URLTools.OpenURL(config.URL, string.Empty);
        if (onResponse != null)
        {
            onResponse(true);
        }
    }
}
