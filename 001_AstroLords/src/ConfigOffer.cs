/*
 * Parses one offer entry from server config into a ConfigOffer or, through OfferTypesFactory, into
 * a type-specific subclass. An entry with no action button or an unknown type still yields a base
 * config of type None that carries the picture URL.
 */
using System;
using Astrolords.Datatypes;
using AstroLords.Quests;

/// <summary>
/// Base config of Offer.
/// Type - defines what action is done, and subclass with additional fields.
/// </summary>
public class ConfigOffer
{
    /// <summary>
    /// Full url of picture.
    /// </summary>
    public readonly string PicURL;

    public readonly ConfigOfferwall.Type ActionType;

    public ConfigOffer(ConfigOfferwall.Type actionType, string picURL)
    {
        ActionType = actionType;
        PicURL = picURL;
    }

    public static ConfigOffer Create(CommandData data)
    {
        string picURL = data.GetString("Pic", string.Empty);
        CommandData actionButtonData = data.GetCommandDataOrNull("ActionButton");
        if (actionButtonData == null)
        {
            return new ConfigOffer(ConfigOfferwall.Type.None, picURL);
        }
        string actionTypeStr = actionButtonData.GetString("Type", string.Empty);
        // IsDefined with a string matches enum names exactly and case-sensitively, so "openurl" or
        // an empty type falls back to None instead of making Enum.Parse throw.
        if (!Enum.IsDefined(typeof(ConfigOfferwall.Type), actionTypeStr))
        {
            return new ConfigOffer(ConfigOfferwall.Type.None, picURL);
        }
        var actionType = (ConfigOfferwall.Type)Enum.Parse(typeof(ConfigOfferwall.Type), actionTypeStr);
        return OfferTypesFactory.CreateConfig(actionType, picURL, actionButtonData);
    }
}
