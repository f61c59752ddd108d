/*
 * Holds the offer configs keyed by quest name, parsed once by Init from the OfferwallQuests block.
 * Other code asks it whether a quest is an offer and for that offer's config.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;

/// <summary>
/// Contains all configs of Offers on server.
/// </summary>
public class ConfigOfferwall
{
    public static ConfigOfferwall Instance { get; private set; }

    public static void Init(CommandData data)
    {
        Instance = new ConfigOfferwall();
        CommandData offersData = data.GetCommandDataOrNull("OfferwallQuests");
        // The dictionary is created before the null check, so with no OfferwallQuests block
        // GetOffer returns null instead of failing.
        Instance._offers = new Dictionary<string, ConfigOffer>();
        if (offersData == null)
        {
            return;
        }
        foreach(string questName in offersData.GetKeys())
        {
            CommandData offerData = offersData.GetCommandData(questName);
            ConfigOffer offerConfig = ConfigOffer.Create(offerData);
            Instance._offers.Add(questName, offerConfig);
        }
    }

    private Dictionary<string, ConfigOffer> _offers;

    /// <summary>
    /// Unknown quest names return null, which IsOffer turns into false.
    /// </summary>
    public ConfigOffer GetOffer(string questName)
    {
        ConfigOffer result;
        _offers.TryGetValue(questName, out result);
        return result;
    }

    public bool IsOffer(string questName)
    {
        return GetOffer(questName) != null;
    }

    /// <summary>
    /// Types of actions of Offers.
    /// Must be synchronized with server.
    /// </summary>
    public enum Type
    {
        /// <summary>
        /// Names must match the server's Type strings exactly, because ConfigOffer.Create parses
        /// them by name.
        /// </summary>
        None,
        OpenURL,
        PMAdmins,
        LoginViaVK
    }
}
