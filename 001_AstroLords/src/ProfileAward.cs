/*
 * Describes a profile award by its type name. The icon, name, description and picture path are
 * looked up from localization keys built from that type.
 */
using Assets.Scripts.AstroLords.Config;
using Astrolords.Datatypes;
using AstroLords.Player;
using Assets.Scripts.AstroLords;

public class ProfileAward
{
  public readonly string type;
  public readonly string icon;
  public readonly string name;
  public readonly string description;
  public readonly string PicURL;

  /// <summary>
  /// Command data supplies only the "name" field, which becomes the award type.
  /// </summary>
  public ProfileAward(CommandData data) : this(data.GetString("name"))
  {
  }

  public ProfileAward(string name)
  {
    type = name;
    icon = AstroLordsLocalization.getFormat("PROFILE_AWARD_{0}_icon", type);
    this.name = AstroLordsLocalization.getFormat("PROFILE_AWARD_{0}_name", type);
    description = AstroLordsLocalization.getFormat("PROFILE_AWARD_{0}_description", type);
    PicURL = GetPicURL(type);
  }

  public static string GetPicURL(string type)
  {
    // The URL is the configured pictures base followed by the localized path; for example, type X
    // reads key PROFILE_AWARD_X_PICURL.
    return ConfigMaster.GamePicturesURL + AstroLordsLocalization.getFormat("PROFILE_AWARD_{0}_PICURL", type);
  }
}
