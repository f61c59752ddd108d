// Stand-in for the Tapjoy plug-in (TapjoyPlugin and TapjoyViewType, global namespace, as
// TapJoyController names them). Nothing connects to Tapjoy here: a connect request fails and the
// offer wall does not open.
using System;
using System.Collections.Generic;

/// <summary>The kind of Tapjoy view that opened or closed.</summary>
public enum TapjoyViewType
{
    OFFERWALL
}

public static class TapjoyPlugin
{
    public static event Action connectCallSucceeded;
    public static event Action connectCallFailed;
    public static event Action<TapjoyViewType> viewOpened;
    public static event Action<TapjoyViewType> viewClosed;
    public static event Action showOffersFailed;

    public static void EnableLogging(bool enable)
    {
    }

    /// <summary>No connection can be made: connectCallFailed comes at once.</summary>
    public static void RequestTapjoyConnect(string appId, string secretKey)
    {
        RequestTapjoyConnect(appId, secretKey, null);
    }

    public static void RequestTapjoyConnect(string appId, string secretKey, Dictionary<string, string> flags)
    {
        var handler = connectCallFailed;
        if (handler != null)
        {
            handler();
        }
    }

    public static void SetUserID(string userId)
    {
    }

    /// <summary>The offer wall cannot open: showOffersFailed comes at once.</summary>
    public static void ShowOffers()
    {
        var handler = showOffersFailed;
        if (handler != null)
        {
            handler();
        }
    }
}
