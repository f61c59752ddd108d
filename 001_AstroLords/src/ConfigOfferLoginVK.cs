/*
 * Offer config for logging in through VK; each new instance becomes the static Instance.
 */
using Astrolords.Datatypes;

public class ConfigOfferLoginVK : ConfigOffer
{
    public static ConfigOfferLoginVK Instance { get; private set; }
    
    public ConfigOfferLoginVK(string picURL, CommandData data)
        : base(ConfigOfferwall.Type.LoginViaVK, picURL)
    {
        Instance = this;
    }
}
