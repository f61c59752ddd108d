/*
 * Holds one gift from the profile config together with its category, and builds its localized
 * title and picture URL from keys made of the category name and the gift type.
 */
using AstroLords;
using Astrolords.Datatypes;

public class ProfileConfigGiftInfo
{
    public readonly GiftCategory category;
    public readonly string type;
    public readonly int deuterium;
    /// <summary>
    /// Read from "durationTimeInMinutes", so the unit is minutes.
    /// </summary>
    public readonly float duration;

    public ProfileConfigGiftInfo(CommandData data, GiftCategory category)
    {
        this.category = category;
        this.type = data.GetString("type");
        this.deuterium = data.GetInt("deuterium");
        this.duration = data.GetFloat("durationTimeInMinutes");
    }

    /// <summary>
    /// Appends the localized value of the picture key to ConfigMaster.GamePicturesURL; for
    /// FOR_FRIEND and type "X" the key is "PROFILE_GIFTS_FOR_FRIEND_X_PICURL".
    /// </summary>
    public static string GetPicURL(GiftCategory category, string type)
    {
        return (ConfigMaster.GamePicturesURL + AstroLordsLocalization.getFormat("PROFILE_GIFTS_{0}_{1}_PICURL", new object[] { category.ToString(), type }));
    }

    public string LocalizedTitle
    {
        get
        {
            // This key ends in a lowercase "_name", unlike the "_PICURL" key.
            return AstroLordsLocalization.getFormat("PROFILE_GIFTS_{0}_{1}_name", new object[] { this.category.ToString(), this.type });
        }
    }

    public string PicURL
    {
        get
        {
            return GetPicURL(this.category, this.type);
        }
    }
}
