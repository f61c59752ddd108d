/*
 * Keeps one ProfileModel per player name and holds that player's personal data, profile data,
 * lords and replays, notifying observers after every change. Freshness is measured against the
 * server tick, with separate timestamps for profile data and replays that share a single interval.
 * Init must run before GetCached or Add.
 */
using AstroLords.Domain;
using AstroLords.Domain.Profile;
using AstroLords.General;
using AstroLords.Observers;
using AstroLords.Player;
using System.Collections.Generic;

using UnityEngine;

using AppGlobalVariables = Assets.Scripts.AstroLords.Config.AppGlobalVariables;


public class ProfileModel : Observable
{
    public ProfileModel()
    {
        // Marked fresh when created. The replay timestamp starts at 0, so ReplaysExpired stays
        // true until the first UpdateReplays.
        LastUpdateTime = AppGlobalVariables.ServerTick;
    }

    private static Dictionary<string, ProfileModel> _models;

    public static void Init()
    {
        _models = new Dictionary<string, ProfileModel>();
    }

    /// <summary>
    /// Interval in ServerTick units for both timestamps: data updated at tick 50,000 expires once
    /// the tick passes 60,000.
    /// </summary>
    private const long UpdateInterval = 10 * 1000L;
    // Time when personalData or profileData is updated
    private long LastUpdateTime;
    // Time when only replays are updated
    private long LastReplaysUpdateTime;

    /// <summary>
    /// An unknown name gives null.
    /// </summary>
    public static ProfileModel GetCached(string playerName)
    {
        ProfileModel model;
        if (_models.TryGetValue(playerName, out model))
            return model;
        return null;
    }

    /// <summary>
    /// Keyed by Name, so PersonalData must be set before the model is added.
    /// </summary>
    public static void Add(ProfileModel model)
    {
        if (_models.ContainsKey(model.Name))
            Debug.LogError("Cant add, model already exists");
        _models.Add(model.Name, model);
    }

    public bool Expired
    {
        get
        {
            return LastUpdateTime + UpdateInterval < AppGlobalVariables.ServerTick;
        }
    }

    public bool ReplaysExpired
    {
        get
        {
            return LastReplaysUpdateTime + UpdateInterval < AppGlobalVariables.ServerTick;
        }
    }

    public PersonalData PersonalData { get; private set; }
    public ProfileData ProfileData { get; private set; }
    public List<RepeatInfo> SavedRepeats { get; private set; }
    public List<RepeatInfo> RecentlyFinishedRepeats { get; private set; }
    public List<LordInfo> Lords { get; private set; }

    public string Name 
    { 
        get 
        { 
            // Reads PersonalData, which stays null until UpdatePersonalData has run.
            return PersonalData.Name; 
        } 
    }

    private bool OwnProfile
    {
        get
        {
            return PlayerModel.CurrPlayerName == Name;
        }
    }

    /// <summary>
    /// The first call adopts the object, and later calls merge into it so existing references stay
    /// valid.
    /// </summary>
    public void UpdatePersonalData(PersonalData personalData)
    {
        if (PersonalData == null)
            PersonalData = personalData;
        else
            PersonalData.UpdateFrom(personalData);

        LastUpdateTime = AppGlobalVariables.ServerTick;

        NotifyObservers();
    }

    public void UpdateProfileData(ProfileData profileData)
    {
        if (ProfileData == null)
            ProfileData = profileData;
        else
            ProfileData.UpdateFrom(profileData);

        // Lords is taken from the incoming data rather than from the merged ProfileData. For
        // another player the lords are also pushed into that player's generals, which needs its
        // PlayerModel entry; SendGetProfileData creates that entry.
        Lords = profileData._lords;

        if (!OwnProfile)
        {
            PlayerModel player = PlayerModel.GetPlayer(Name);
            PlayerModelDeserializer.UpdateGenerals(player, Lords);
        }

        LastUpdateTime = AppGlobalVariables.ServerTick;

        NotifyObservers();
    }

	public void OnEmailUpdated (string email)
	{
        // Replaced with a new object that keeps the name and avatar, rather than merged.
        PersonalData = new PersonalData(PersonalData.Name,email,PersonalData.AvatarId);
        NotifyObservers();
	}

    /// <summary>
    /// True once UpdateReplays has run at least once.
    /// </summary>
    public bool ReplaysLoaded { get { return RecentlyFinishedRepeats != null; } }

    public void UpdateReplays(List<RepeatInfo> savedRepeats, List<RepeatInfo> recentlyFinishedRepeats)
    {
        LastReplaysUpdateTime = AppGlobalVariables.ServerTick;

        SavedRepeats = savedRepeats;
        RecentlyFinishedRepeats = recentlyFinishedRepeats;

        NotifyObservers();
    }
    /// <summary>
    /// Requires ProfileData to have been set by UpdateProfileData.
    /// </summary>
    public void AddGift(string sender, string type, GiftCategory category, string text, long sendTime)
    {
        ProfileData.AddGift(sender, type, category, text, sendTime);
        NotifyObservers();
    }

    public void AddAward(string name)
    {
        ProfileData.AddAward(name);
        NotifyObservers();
    }
}
