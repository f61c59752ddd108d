/*
 * Holds the current player's custom avatar ids in a static instance created at login and dropped
 * at logout, and lets views observe it. The custom list stays null until InitCustomAvatars
 * supplies it, which is what CustomAvatarsInited checks. Regular and premium ids are read from
 * ProfileConfig on each access.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Configs;
using AstroLords.Observers;

public class ChangeAvatarModel : Observable
{
    static ChangeAvatarModel _instance = null;

    List<string> _customAvatars = null;
    public ChangeAvatarModel()
    {

    }
    public static void Init()
    {
        _instance = new ChangeAvatarModel();
    }

    public static void Clear()
    {
        _instance = null;
    }

    public static void AddModelObserver(AstroLords.Observers.IObserver observer)
    {
        _instance.AddObserver(observer);
    }

    public static void RemoveModelObserver(AstroLords.Observers.IObserver observer)
    {
        _instance.RemoveObserver(observer);
    }

    /// <summary>
    /// Invoked when a custom avatar has been uploaded
    /// </summary>
    public static void AddCustomAvatar(string id)
    {
        // Duplicate ids are ignored and do not notify observers.
        if (_instance._customAvatars.Contains(id))
            return;

        _instance._customAvatars.Add(id);

        _instance.NotifyObservers();
    }
    
    /// <summary>
    /// Called when we receive our own player avatarIds from server
    /// </summary>
    public static void InitCustomAvatars(List<string> customAvatars)
    {
        // Stores the given list itself and, unlike AddCustomAvatar, does not notify observers.
        _instance._customAvatars = customAvatars;
    }

    public static bool CustomAvatarsInited => _instance._customAvatars != null;

    public static List<string> CustomAvatars { get { return _instance._customAvatars; } }
    public static List<string> RegularAvatars => (AppFacade.ConfigController.getConfig<ProfileConfig> ()).StandartAvatars;
    public static List<string> PremiumAvatars => (AppFacade.ConfigController.getConfig<ProfileConfig> ()).PremiumAvatars;
}
