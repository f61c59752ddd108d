/*
 * Parses a player's profile command into statistics, awards, gifts, lords, union status and custom
 * avatars. For the player's own profile, the name and lords come from PlayerModel.CurrPlayer, and
 * the custom avatars and rank are pushed to ChangeAvatarModel and PlayerShortInfoManager. For
 * another player, the lords are parsed from the command and the union status is read. UpdateFrom
 * takes the statistics and list references from a fresh instance, and AddGift and AddAward put new
 * entries at the front.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.InternalMail;
using AstroLords.Player;

public class ProfileData
{
  public ProfileData(CommandData data, bool isMyProfile = true, string playerName = null)
  {
    // An own profile ignores any passed playerName and uses the current player's name instead.
    if (isMyProfile)
      playerName = PlayerModel.CurrPlayer.Name;
    AppUtils.Assert(!string.IsNullOrEmpty(playerName), "Player name cant be null");
    PlayerName = playerName.ToUpper();
    CommandData commandData = data.GetCommandData("data");
    CommandData statisticsData = commandData.GetCommandData("statistics");
    var overall = statisticsData.GetFloat("overall");
    var arenaWins = statisticsData.GetInt("arenaWins");
    var baseSuccessfulDefenses = statisticsData.GetInt("baseSuccessfulDefenses");
    var enemyBaseSuccessfulAttacks = statisticsData.GetInt("enemyBaseSuccessfulAttacks");
    var destroyedAlienBases = statisticsData.GetInt("destroyedAlienBases");
    var capturedAsteroids = statisticsData.GetInt("capturedAsteroids");
    // "index" is zero-based, so index 0 becomes place 1.
    int playerPlace = statisticsData.GetInt("index") + 1;
    // The clan name stays empty when the key is absent.
    string clanName = string.Empty;
    if (statisticsData.ContainsKey("clanName"))
    {
      clanName = statisticsData.GetString("clanName");
    }
    _statistics = new ProfileStatistics(playerPlace, arenaWins, baseSuccessfulDefenses, enemyBaseSuccessfulAttacks, destroyedAlienBases, capturedAsteroids, clanName);
    _awards = new List<ProfileAward>();
    foreach (CommandData awardData in commandData.GetArray("awards"))
    {
      // Each award is inserted at index 0, so awards end up in the reverse of their array order,
      // matching AddAward's front placement.
      _awards.Insert(0, new ProfileAward(awardData));
    }
    _gifts = new List<ProfileGift>();
    foreach (CommandData giftData in commandData.GetArray("gifts"))
    {
      // Gifts keep their array order, unlike awards.
      _gifts.Add(new ProfileGift(giftData));
    }
    if (!isMyProfile)
    {
      _lords = ProfileController2.ParseLords(commandData, playerName);

      foreach (LordInfo lordInfo in _lords)
      {
        // Another player's lords are switched to captain-only calculated buffs.
        lordInfo.SetUseOnlyCaptainCalculatedBuffs();
      }
      CommandData unionData = commandData.GetCommandData("union");
      _unionStatus = (UnionStatus) unionData.GetInt("status");
    }
    else
    {
      _lords = new List<LordInfo>();
      // Own lords come from the current player's generals in index order.
      for (int i = 0; i < PlayerModel.CurrPlayer.GeneralsCount; i++)
      {
        LordInfo lord = PlayerModel.CurrPlayer.GetGeneralByInd(i);
        _lords.Add(lord);
      }
    }
    customAvatars = new List<string>();
    // Without "customAvatars" the constructor returns early with an empty list, which also skips
    // the own rank update.
    if (!commandData.ContainsKey("customAvatars"))
    {
      return;
    }
    customAvatars = ListUtils.convertArrayListToList<string>(commandData.GetArray("customAvatars"));
    if (isMyProfile)
    {
      ChangeAvatarModel.InitCustomAvatars(ListUtils.convertArrayListToList<string>(commandData.GetArray("customAvatars")));
      // Rank defaults to 0 when it is missing.
      int rank = statisticsData.GetInt("rank", 0);
      PlayerShortInfoManager.UpdateOwnRank(rank);
    }
  }

  public string PlayerName { get; private set;}
  private ProfileStatistics _statistics;

  public ProfileStatistics Statistics
  {
    get => _statistics;
    set => _statistics = value;
  }

  private List<ProfileAward> _awards;

  public List<ProfileAward> Awards
  {
    get => _awards;
    set => _awards = value;
  }

  private List<ProfileGift> _gifts;
  public List<LordInfo> _lords;
  public readonly List<string> customAvatars;

  public List<ProfileGift> Gifts
  {
    get => _gifts;
    set => _gifts = value;
  }

  private UnionStatus _unionStatus;

  public UnionStatus UnionStatus
  {
    get => _unionStatus;
    set => _unionStatus = value;
  }

  public bool IsInContacts { get { return MailModel.Instance.Contacts.Contains(PlayerName); } }
    
  /// <summary>
  /// PlayerName, customAvatars and the union status are not copied.
  /// </summary>
  public void UpdateFrom(ProfileData profileData)
  {
    _statistics = profileData._statistics;
    _awards = profileData._awards;
    _gifts = profileData._gifts;
    _lords = profileData._lords;
  }

  public void AddGift(string sender, string type, GiftCategory category, string text, long sendTime)
  {
    var gift = new ProfileGift(sender, type, category, text, sendTime);
    _gifts.Insert(0, gift);
  }

  public void AddAward(string name)
  {
    var award = new ProfileAward(name);
    _awards.Insert(0, award);
  }

}
