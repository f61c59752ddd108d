/*
 * Parses the player profile settings node: avatar lists and URLs, the custom avatar price, name
 * and email rules, and gift lists for the friend, enemy and optional holiday categories. The data
 * constructor fills every list, and three parse helpers each fill one gift list and register it in
 * a category map. The parameterless constructor leaves all lists null. Properties hand out the
 * stored lists themselves, not copies.
 */
using Astrolords.Datatypes;
using System.Collections.Generic;

public class ProfileConfig : AstroLords.Domain.BaseDataConfigInfo
{
    private string _defaultAvatar;
    private List<string> _standartAvatars;
    private List<string> _premiumAvatars;
    private List<ProfileConfigGiftInfo> _giftsForFriend;
    private List<ProfileConfigGiftInfo> _giftsForEnemy;
    private List<ProfileConfigGiftInfo> _giftsForHoliday;
    /// <summary>
    /// Maps each parsed gift category to the same list object held in the matching field, so both
    /// views share their contents.
    /// </summary>
    private Dictionary<GiftCategory, List<ProfileConfigGiftInfo>> _giftMap;

    public string downloadurl;
    public string uploadurl;
    public string AlienAvatar;
    public int customAvatarPrice;
    public string namePatternPrefix;
    public string namePatternSufix;
    public int nameMaxSize;
    public int nameMinSize;
    public string emailPattern;
    public string ActiveRegistrationUrl;
    public string RefUrl;

    /// <summary>
    /// Leaves every list and the gift map null, so the properties return null for an instance made
    /// this way.
    /// </summary>
    public ProfileConfig()
    {
    }

    public ProfileConfig(CommandData data)
    {
        this._giftMap = new Dictionary<GiftCategory, List<ProfileConfigGiftInfo>>();
        this._standartAvatars = new List<string>();
        this._premiumAvatars = new List<string>();
        this._giftsForFriend = new List<ProfileConfigGiftInfo>();
        this._giftsForEnemy = new List<ProfileConfigGiftInfo>();
        this._giftsForHoliday = new List<ProfileConfigGiftInfo>();
        this._defaultAvatar = data.GetString("defaultAvatar");
        this.downloadurl = data.GetString("avatarDownloadUrl");
        this.uploadurl = data.GetString("avatarUploadUrl");
        this.customAvatarPrice = data.GetInt("customAvatarPrice");
        // activeRegistrationUrl and refUrl fall back to built-in defaults when absent.
        if (data.ContainsKey("activeRegistrationUrl"))
        {
            this.ActiveRegistrationUrl = data.GetString("activeRegistrationUrl");
        }
        else
        {
            this.ActiveRegistrationUrl = "http://portal.example/effectiveRegistration";
        }
        if (data.ContainsKey("refUrl"))
        {
            this.RefUrl = data.GetString("refUrl");
        }
        else
        {
            this.RefUrl = "http://portal.example/ajax/userGetRef";
        }
        // The name pattern parts stay null when their keys are absent.
        if (data.ContainsKey("namePatternPrefix"))
        {
            this.namePatternPrefix = data.GetString("namePatternPrefix");
        }
        if (data.ContainsKey("namePatternSufix"))
        {
            this.namePatternSufix = data.GetString("namePatternSufix");
        }
        this.nameMinSize = data.GetInt("nameMinSize");
        this.nameMaxSize = data.GetInt("nameMaxSize");
        this.emailPattern = data.GetString("emailPattern");
        // The foreach casts each array element to string, so a non-string element throws
        // InvalidCastException.
        foreach (string standardAvatar in data.GetArray("standardAvatars"))
        {
            this._standartAvatars.Add(standardAvatar);
        }
        foreach (string premiumAvatar in data.GetArray("premiumAvatars"))
        {
            this._premiumAvatars.Add(premiumAvatar);
        }
        // FOR_FRIEND and FOR_ENEMY must be present and FOR_HOLIDAY is optional. Each helper adds
        // its category to _giftMap, and Dictionary.Add throws on a duplicate key, so each helper
        // may run only once per instance.
        CommandData gifts = data.GetCommandData("giftCategories");
        this.ParseForFriend(gifts);
        this.ParseForEnemy(gifts);
        this.ParseForHoliday(gifts);
        this.AlienAvatar = data.GetString("alienAvatar");
    }

    /// <summary>
    /// Reads the "gifts" object under FOR_ENEMY; the gift key names are dropped, and each value is
    /// cast to CommandData in the dictionary's enumeration order.
    /// </summary>
    private void ParseForEnemy(CommandData gifts)
    {
        CommandData categoryData = gifts.GetCommandData("FOR_ENEMY");
        CommandData giftsData = categoryData.GetCommandData("gifts");
        Dictionary<string, object> copyOfDictonary = giftsData.GetCopyOfDictonary();
        foreach (KeyValuePair<string, object> pair in copyOfDictonary)
        {
            this._giftsForEnemy.Add(new ProfileConfigGiftInfo((CommandData) pair.Value, GiftCategory.FOR_ENEMY));
        }
        this._giftMap.Add(GiftCategory.FOR_ENEMY, this._giftsForEnemy);
    }

    /// <summary>
    /// Follows the same steps as ParseForEnemy, but for the FOR_FRIEND category.
    /// </summary>
    private void ParseForFriend(CommandData gifts)
    {
        CommandData categoryData = gifts.GetCommandData("FOR_FRIEND");
        CommandData giftsData = categoryData.GetCommandData("gifts");
        Dictionary<string, object> copyOfDictonary = giftsData.GetCopyOfDictonary();
        foreach (KeyValuePair<string, object> pair in copyOfDictonary)
        {
            this._giftsForFriend.Add(new ProfileConfigGiftInfo((CommandData) pair.Value, GiftCategory.FOR_FRIEND));
        }
        this._giftMap.Add(GiftCategory.FOR_FRIEND, this._giftsForFriend);
    }

    /// <summary>
    /// Returns early when there is no FOR_HOLIDAY node, leaving the holiday list empty and the map
    /// without that category.
    /// </summary>
    private void ParseForHoliday(CommandData gifts)
    {
        if (!gifts.ContainsKey("FOR_HOLIDAY"))
        {
            return;
        }
        CommandData categoryData = gifts.GetCommandData("FOR_HOLIDAY");
        CommandData giftsData = categoryData.GetCommandData("gifts");
        Dictionary<string, object> copyOfDictonary = giftsData.GetCopyOfDictonary();
        foreach (KeyValuePair<string, object> pair in copyOfDictonary)
        {
            this._giftsForHoliday.Add(new ProfileConfigGiftInfo((CommandData) pair.Value, GiftCategory.FOR_HOLIDAY));
        }
        this._giftMap.Add(GiftCategory.FOR_HOLIDAY, this._giftsForHoliday);
    }

    /// <summary>
    /// Returns the stored list, so changes made by callers change this config.
    /// </summary>
    public List<string> PremiumAvatars
    {
        get
        {
            return this._premiumAvatars;
        }
    }

    public List<string> StandartAvatars
    {
        get
        {
            return this._standartAvatars;
        }
    }

    public List<ProfileConfigGiftInfo> GiftsForFriend
    {
        get
        {
            return this._giftsForFriend;
        }
    }

    public string DefaultAvatar
    {
        get
        {
            return this._defaultAvatar;
        }
    }

    public List<ProfileConfigGiftInfo> GiftsForEnemy
    {
        get
        {
            return this._giftsForEnemy;
        }
    }

    public List<ProfileConfigGiftInfo> GiftsForHoliday
    {
        get
        {
            return this._giftsForHoliday;
        }
    }
}
