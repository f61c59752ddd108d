/*
 * Error keys are looked up in a table of screen pairs, which is built the first time it is read;
 * ShowPlayThroughAlertIfNeeded checks the key, looks it up and hands the key with its pair to
 * PlayThroughPopup.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;

/// <summary>
/// Turns some error keys (lack of deuterium, tritium, resources, minibots, room) into a
/// PlayThroughPopup that offers the screens where the player can mend the lack.
/// </summary>
public static class PlaythroughController
{
    /// <summary>
    /// None fills an empty slot, as for the minibots error, which offers only one screen.
    /// </summary>
    public enum PlayThroughWindows
    {
        None,
        ArenaScene,
        Auction,
        Build,
        DeuteriumBuying,
        TritiumToDeuteriumConverting,
        Diplomacy,
        Equip,
        Habitat,
        MainBuildingUpgrade,
        MarketUpgrade,
        MinibotsFactory,
        Premium,
        PremiumShip,
        Science,
        Shop,
        ShopUniqueTab
    }

    /// <summary>
    /// The two screens offered for one error key, passed to the popup in this order.
    /// </summary>
    private class PlayThroughAlert
    {
        public readonly PlayThroughWindows Window1;
        public readonly PlayThroughWindows Window2;

        public PlayThroughAlert(PlayThroughWindows window1, PlayThroughWindows window2)
        {
            Window1 = window1;
            Window2 = window2;
        }
    }

    private static Dictionary<string, PlayThroughAlert> _alerts;

    private static Dictionary<string, PlayThroughAlert> Alerts
    {
        get
        {
            // Filled on the first read and not changed afterwards, so later calls only look up.
            if (_alerts == null)
            {
                _alerts = new Dictionary<string, PlayThroughAlert>();
                _alerts[AppGlobalConstants.ErrorCodes.NotEnoughDeuterium] =
                    new PlayThroughAlert(PlayThroughWindows.DeuteriumBuying, PlayThroughWindows.TritiumToDeuteriumConverting);
                // The tritium and resources errors map to the same pair: Shop, then Auction.
                _alerts[AppGlobalConstants.ErrorCodes.NotEnoughTritium] =
                    new PlayThroughAlert(PlayThroughWindows.Shop, PlayThroughWindows.Auction);
                _alerts[AppGlobalConstants.ErrorCodes.NotEnoughResources] =
                    new PlayThroughAlert(PlayThroughWindows.Shop, PlayThroughWindows.Auction);
                _alerts[AppGlobalConstants.ErrorCodes.NotEnoughMinibots] =
                    new PlayThroughAlert(PlayThroughWindows.MinibotsFactory, PlayThroughWindows.None);
                _alerts[AppGlobalConstants.ErrorCodes.NotEnoughPlace] =
                    new PlayThroughAlert(PlayThroughWindows.Build, PlayThroughWindows.Premium);
            }
            return _alerts;
        }
    }

    /// <summary>
    /// Shows the playthrough popup for the key and returns true; returns false (nothing shown) for
    /// a key that has no playthrough.
    /// </summary>
    public static bool ShowPlayThroughAlertIfNeeded(string key)
    {
        // This check comes before the lookup because a Dictionary throws on a null key.
        if (string.IsNullOrEmpty(key))
        {
            return false;
        }
        PlayThroughAlert alert;
        // A key that the table does not hold is not a playthrough error, so nothing is shown.
        if (!Alerts.TryGetValue(key, out alert))
        {
            return false;
        }
        PlayThroughPopup.ShowPlayThroughPopup(key, alert.Window1, alert.Window2);
        return true;
    }
}
