/*
 * Offer config for messaging the admins. It reads the message title key from PM_TITLE (empty when
 * missing) and a localized URL; the newest instance becomes the static Instance.
 */
using Astrolords.Datatypes;

public class ConfigOfferPMAdmins : ConfigOffer
{
    public static ConfigOfferPMAdmins Instance { get; private set; }

    public readonly string PMTitle;
    public readonly string URL;

    public ConfigOfferPMAdmins(string picURL, CommandData data)
        : base(ConfigOfferwall.Type.PMAdmins, picURL)
    {
        Instance = this;

        PMTitle = data.GetString("PM_TITLE", string.Empty);
        URL = ConfigOfferOpenURL.GetLocalizedURL(data);
    }
}
