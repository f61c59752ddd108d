/*
 * OpenURL offer config that resolves its target URL, which the server may send either as one
 * string or as per-language entries.
 */
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;

public class ConfigOfferOpenURL : ConfigOffer
{
    public ConfigOfferOpenURL(string picURL, CommandData data) : base(ConfigOfferwall.Type.OpenURL, picURL)
    {
        // Instance ends up pointing at the last OpenURL config constructed.
        Instance = this;
        URL = GetLocalizedURL(data);
    }

    public static ConfigOfferOpenURL Instance { get; private set; }
    public readonly string URL;

    public static string GetLocalizedURL(CommandData data)
    {
        object urlRaw = data.GetRawValue("URL", null);
        if (urlRaw == null)
        {
            return string.Empty;
        }
        var urlObj = urlRaw as CommandData;
        if (urlObj == null)
        {
            return (string) urlRaw;
        }
        // With ClientLanguage "RU" and keys RU and DEFAULT, the RU value wins; with no matching
        // key, DEFAULT is used, or an empty string if that is absent too.
        foreach (string currKey in urlObj.GetKeys())
        {
            if (currKey != AppGlobalVariables.ClientLanguage)
            {
                continue;
            }
            string result = urlObj.GetString(currKey, string.Empty);
            return result;
        }
        return urlObj.GetString("DEFAULT", string.Empty);
    }
}
