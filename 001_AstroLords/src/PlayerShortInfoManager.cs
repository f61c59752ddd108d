/*
 * Caches short player profiles (avatar id, fraction, clan, progress and rank indices) keyed by
 * upper-cased name, and resolves avatar textures from them. Requests for uncached names are queued
 * per name. Each call to the static Update sends them as one batched server command once the
 * oldest queued request is at least a second old, and the reply fills the cache and calls the
 * queued callbacks. OnLogin creates the dictionaries that the other methods use without null
 * checks, and OnLogout empties them. Alien names never reach the cache or the server; they get a
 * fixed texture or a blank model.
 */
using UnityEngine;
using Jeeves = DependencyInjection.Jeeves;
using Astrolords.Datatypes;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Net;
using AstroLords.UI;
using AstroLords.Player;

public class PlayerShortInfoManager : MonoBehaviour {
  /// <summary>
  /// One cached profile. The two-argument constructor marks an entry known only by its avatar id,
  /// which Get and GetIfAlreadyDownloaded treat as not yet downloaded; its fraction, clan and
  /// indices stay at their defaults (null and 0).
  /// </summary>
  public class PlayerShortModel {
    public readonly string Name;
    public string AvatarId { get; private set; }
    public string Fraction { get; private set; }
    public string Clan { get; private set; }
    public int GuildInd { get; private set; }
    public int RankInd { get; private set; }
    public bool OnlyAvatarDownloaded { get; private set; }

    public PlayerShortModel (string name, string avatarId, string fraction, string clan, int guildInd, int rankInd) {
      Name = name;
      AvatarId = avatarId;
      Fraction = fraction;
      Clan = clan;
      GuildInd = guildInd;
      RankInd = rankInd;
      OnlyAvatarDownloaded = false;
    }

    public PlayerShortModel (string name, string avatarId) {
      Name = name;
      AvatarId = avatarId;
      OnlyAvatarDownloaded = true;
    }

    public void UpdateAvatarId (string avatarId) {
      AvatarId = avatarId;
    }

    public void UpdateClan (string clanName) {
      Clan = clanName;
    }

    public void UpdateFraction (string fractionName) {
      Fraction = fractionName;
    }

    public void UpdateGuild (int guildInd) {
      GuildInd = guildInd;
    }

    public void UpdateRank (int rankInd) {
      RankInd = rankInd;
    }
  }

  /// <summary>
  /// Seconds a queued info request waits before the batch is sent, so requests arriving within that
  /// window share one server call.
  /// </summary>
  private const float GettingAvatarIdDelay = 1f;

  public const string AvatarDownloadingFailedTexture = "Textures/unknown_lord";
  public const string AlienAvatarTextureName = "Textures/AlienAvatar";

  /// <summary>
  /// Cache keyed by upper-cased name. Server replies, UpdatePlayer and the avatar-id overload of
  /// GetAvatar fill it.
  /// </summary>
  private static Dictionary<string, PlayerShortModel> _nameToShortInfo;
  /// <summary>
  /// Time.time of the first request queued into an empty pending dictionary; UpdateIdsDownloading
  /// measures the delay from it.
  /// </summary>
  private static float _playerInfoOldestRequestTime;
  /// <summary>
  /// Pending info callbacks per upper-cased name. The dictionary is swapped for a fresh one when a
  /// batch is sent, so later requests start a new batch.
  /// </summary>
  private static Dictionary<string, List<System.Action<PlayerShortModel>>> _playerInfoRequests;
  private static Dictionary<string, List<System.Action<bool>>> _avatarTextureRequests;
  public static event System.Action OnOwnAvatarChanged;

  /// <summary>
  /// Loaded lazily from Resources by the NoAvatarTexture and AlienAvatarTexture getters.
  /// </summary>
  public static Texture2D _noAvatarTexture;
  public static Texture2D _alienAvatarTexture;

  private static bool _gettingAvatarIdsInProcess;

  public static void OnLogin () {
    _nameToShortInfo = new Dictionary<string, PlayerShortModel>();
    _playerInfoRequests = new Dictionary<string, List<System.Action<PlayerShortModel>>>();
    _gettingAvatarIdsInProcess = false;
    _avatarTextureRequests = new Dictionary<string, List<System.Action<bool>>>();
  }

  /// <summary>
  /// Only the cache is checked for null, on the basis that OnLogin creates all three dictionaries
  /// together.
  /// </summary>
  public static void OnLogout () {
    if (_nameToShortInfo != null) {
      _nameToShortInfo.Clear();
      _playerInfoRequests.Clear();
      _avatarTextureRequests.Clear();
    }
  }

  /// <summary>
  /// Drops the current player's entry so the next GetAvatar for that name asks the server again.
  /// </summary>
  public static void ResetPlayersAvatar () {
    var name = PlayerModel.CurrPlayer.Name.ToUpper();
    if (_nameToShortInfo != null) {
      _nameToShortInfo.Remove(name);
    }
  }

  /// <summary>
  /// Resolves the avatar for a name. Alien names get the fixed texture, cached names download by
  /// their stored id, and any other name first queues a batched info request.
  /// </summary>
  public static void GetAvatar (string name, UITexture view, System.Action<bool> onAvatarReceived) {
    AppUtils.Assert(!string.IsNullOrEmpty(name), "Name cant be null");
    name = name.ToUpper();
    if (ReturnAlienAvatarIfNeeded(name, view, onAvatarReceived)) {
      return;
    }
    if (_nameToShortInfo.ContainsKey(name)) {
      GetAvatarTextureById(_nameToShortInfo[name].AvatarId, view, onAvatarReceived);
    }
    else {
      GetAvatarByNotExistingId(name, view, onAvatarReceived);
    }
  }

  /// <summary>
  /// Uses the given avatar id directly and records it in the cache. A new entry is avatar-only, so
  /// Get will still query the server for full info.
  /// </summary>
  public static void GetAvatar (string name, string avatarId, UITexture view, System.Action<bool> onAvatarReceived) {
    AppUtils.Assert(!string.IsNullOrEmpty(name), "Name cant be null");
    name = name.ToUpper();
    if (ReturnAlienAvatarIfNeeded(name, view, onAvatarReceived)) {
      return;
    }
    if (_nameToShortInfo.ContainsKey(name)) {
      _nameToShortInfo[name].UpdateAvatarId(avatarId);
    }
    else {
      _nameToShortInfo.Add(name, new PlayerShortModel(name, avatarId));
    }
    GetAvatarTextureById(avatarId, view, onAvatarReceived);
  }

  public static void Update () {
    UpdateIdsDownloading();
  }

  /// <summary>
  /// When the batch reply arrives, a missing model or an empty avatar id sets the no-avatar texture
  /// and reports false; otherwise the texture is downloaded.
  /// </summary>
  private static void GetAvatarByNotExistingId (string name, UITexture view, System.Action<bool> onAvatarReceived) {
    AddPlayerInfoRequest(name, (playerInfo) => {
      var avatarId = string.Empty;
      if (playerInfo != null && !string.IsNullOrEmpty(playerInfo.AvatarId)) {
        avatarId = playerInfo.AvatarId;
      }
      if (!string.IsNullOrEmpty(avatarId)) {
        GetAvatarTextureById(avatarId, view, onAvatarReceived);
      }
      else {
        if (view != null) {
          view.mainTexture = NoAvatarTexture;
        }
        if (onAvatarReceived != null) {
          onAvatarReceived(false);
        }
      }
    });
  }

  private static void AddPlayerInfoRequest (string name, System.Action<PlayerShortModel> onResponse) {
    // The delay is timed from the first request of a new batch only, so later additions don't
    // postpone the send. Example: requests queued at 10.0 s and 10.8 s are both sent on the first
    // Update at or after 11.0 s.
    if (_playerInfoRequests.Count == 0) {
      _playerInfoOldestRequestTime = Time.time;
    }
    List<System.Action<PlayerShortModel>> requestList;
    if (!_playerInfoRequests.ContainsKey(name)) {
      requestList = new List<System.Action<PlayerShortModel>>();
      _playerInfoRequests.Add(name, requestList);
    }
    else {
      requestList = _playerInfoRequests[name];
    }
    // Repeated requests for one name append callbacks, so the name is sent once and each caller is
    // answered.
    requestList.Add(onResponse);
  }

  public static void GetAvatarTextureById (string avatarId, UITexture view, System.Action<bool> onAvatarReceived) {
    if (string.IsNullOrEmpty(avatarId)) {
      if (onAvatarReceived != null) {
        onAvatarReceived(false);
      }
      return;
    }
    // The URL is the profile config's download URL with the avatar id appended.
    var avatarUrl = AstroLords.Configs.ConfigController.Instance.getConfig<ProfileConfig>().downloadurl + avatarId + "";
    PicturesDownloadManager.GetPicture(avatarUrl, view, onAvatarReceived);
  }

  public static Texture2D NoAvatarTexture {
    get {
      if (_noAvatarTexture == null) {
        _noAvatarTexture = Resources.Load(AvatarDownloadingFailedTexture) as Texture2D;
      }
      return _noAvatarTexture;
    }
  }

  public static Texture2D AlienAvatarTexture {
    get {
      if (_alienAvatarTexture == null) {
        _alienAvatarTexture = Resources.Load(AlienAvatarTextureName) as Texture2D;
      }
      return _alienAvatarTexture;
    }
  }

  /// <summary>
  /// Returns early when nothing is pending, while a batch is flagged in flight, and until the
  /// oldest request has waited the full delay.
  /// </summary>
  private static void UpdateIdsDownloading () {
    if (_playerInfoRequests.Count == 0 || _gettingAvatarIdsInProcess) {
      return;
    }
    if (Time.time < _playerInfoOldestRequestTime + GettingAvatarIdDelay) return;
    var request = new CommandData(ServerCommand.ProfileGetOtherUserAvatars);
    var namesArray = new System.Collections.ArrayList();
    foreach (var name in _playerInfoRequests.Keys) {
      namesArray.Add(name);
    }
    request.SetArray("users", namesArray);
    // Captures the current pending dictionary for the reply handler before replacing it, so
    // requests queued meanwhile belong to the next batch.
    var requestsInProcess = _playerInfoRequests;
    NetworkCommandsProcessor.SendToServer(request, (CommandData responseData, CommandData requestData) => {
      OnAvatarIdsReceived(responseData, requestData, requestsInProcess);
    });
    _playerInfoRequests = new Dictionary<string, List<System.Action<PlayerShortModel>>>();
  }

  private static void OnAvatarIdsReceived (CommandData responseData, CommandData requestData, Dictionary<string, List<System.Action<PlayerShortModel>>> avatarIdRequests) {
    _gettingAvatarIdsInProcess = false;
    // On a failed command, every callback in the batch gets null.
    if (!NetworkCommandsProcessor.GetSuccess(responseData)) {
      foreach (var list in avatarIdRequests.Values) {
        foreach (var request in list) {
          if (request != null) {
            request(null);
          }
        }
      }
      return;
    }
    var receivedData = responseData.GetArray("data");
    foreach (CommandData personal0Data in receivedData) {
      var name = personal0Data.GetString("name").ToUpper();
      var avatarId = personal0Data.GetString("avatar");
      var clanName = personal0Data.TryGetString("clan");
      var fractionName = personal0Data.TryGetString("fraction");
      // Missing progress or rank fields default to 0.
      var guildInd = personal0Data.GetInt("progress", 0);
      var rankInd = personal0Data.GetInt("rank", 0);
      var shortInfo = new PlayerShortModel(name, avatarId, fractionName, clanName, guildInd, rankInd);
      // A reply replaces any existing entry, including an avatar-only one, with a full model.
      if (!_nameToShortInfo.ContainsKey(name)) {
        _nameToShortInfo.Add(name, shortInfo);
      }
      else {
        _nameToShortInfo[name] = shortInfo;
      }
      var requestsInList = avatarIdRequests [name];
      foreach (var request in requestsInList) {
        if (request != null) {
          request(shortInfo);
        }
      }
      // Answered names are removed from the batch as they are handled.
      avatarIdRequests.Remove(name);
    }
    // What remains are names the server did not return; their callbacks get null.
    foreach (var name in avatarIdRequests.Keys) {
      Debug.Log(string.Format("Avatar get id failed, no avatar id for {0}", name));
      var requestsInList = avatarIdRequests [name];
      foreach (var request in requestsInList) {
        if (request != null) {
          request(null);
        }
      }
    }
  }

  /// <summary>
  /// Sets the alien texture and reports true to the callback. The return value tells the caller to
  /// stop.
  /// </summary>
  private static bool ReturnAlienAvatarIfNeeded (string name, UITexture pic, System.Action<bool> onAvatarReceived) {
    if (AstroLords.Services.DiplomacyService.GetPlayerTypeFromName(name) == AstroLords.Domain.Diplomacy.PlayerType.ALIEN) {
      if (pic != null) {
        pic.mainTexture = AlienAvatarTexture;
      }
      if (onAvatarReceived != null) {
        onAvatarReceived(true);
      }
      return true;
    }
    return false;
  }

  public static void Get (string name, System.Action<PlayerShortModel> onResponse) {
    AppUtils.Assert(!string.IsNullOrEmpty(name), "Name cant be null");
    // Empty or alien names are answered at once with a blank model whose indices are -1, without
    // touching the cache or the server.
    if (string.IsNullOrEmpty(name) || AstroLords.Services.DiplomacyService.GetPlayerTypeFromName(name) == AstroLords.Domain.Diplomacy.PlayerType.ALIEN) {
      if (onResponse != null) {
        onResponse(new PlayerShortModel(name, string.Empty, string.Empty, string.Empty, -1, -1));
      }
      return;
    }
    name = name.ToUpper();
    // Served from the cache only when the entry is full; an avatar-only entry still triggers a
    // server request.
    if (_nameToShortInfo.ContainsKey(name) && !_nameToShortInfo[name].OnlyAvatarDownloaded) {
      if (onResponse != null) {
        onResponse(_nameToShortInfo[name]);
      }
    }
    else {
      AddPlayerInfoRequest(name, onResponse);
    }
  }

  /// <summary>
  /// A synchronous form of Get. It returns the same blank model for empty or alien names, the
  /// cached full model when one exists, and null otherwise, without queueing a request.
  /// </summary>
  public static PlayerShortModel GetIfAlreadyDownloaded (string name) {
    AppUtils.Assert(!string.IsNullOrEmpty(name), "Name cant be null");
    if (string.IsNullOrEmpty(name) || AstroLords.Services.DiplomacyService.GetPlayerTypeFromName(name) == AstroLords.Domain.Diplomacy.PlayerType.ALIEN) {
      return new PlayerShortModel(name, string.Empty, string.Empty, string.Empty, -1, -1);
    }
    name = name.ToUpper();
    if (_nameToShortInfo.ContainsKey(name) && !_nameToShortInfo[name].OnlyAvatarDownloaded) {
      return _nameToShortInfo[name];
    }
    return null;
  }

  /// <summary>
  /// Like the other UpdateOwn methods, this does nothing when the current player is not cached.
  /// </summary>
  public static void UpdateOwnClan (string clanName) {
    PlayerShortModel playerInfo;
    // Looks up the current name upper-cased, like every cache key.
    if (!_nameToShortInfo.TryGetValue(PlayerModel.CurrPlayerName.ToUpper(), out playerInfo)) {
      return;
    }
    playerInfo.UpdateClan(clanName);
  }

  public static void UpdateOwnFraction (string fractionName) {
    PlayerShortModel playerInfo;
    if (!_nameToShortInfo.TryGetValue(PlayerModel.CurrPlayerName.ToUpper(), out playerInfo)) {
      return;
    }
    playerInfo.UpdateFraction(fractionName);
  }

  public static void UpdateOwnGuild (int guildInd) {
    PlayerShortModel playerInfo;
    if (!_nameToShortInfo.TryGetValue(PlayerModel.CurrPlayerName.ToUpper(), out playerInfo)) {
      return;
    }
    playerInfo.UpdateGuild(guildInd);
  }

  public static void UpdateOwnRank (int rankInd) {
    PlayerShortModel playerInfo;
    if (!_nameToShortInfo.TryGetValue(PlayerModel.CurrPlayerName.ToUpper(), out playerInfo)) {
      return;
    }
    playerInfo.UpdateRank(rankInd);
  }

  /// <summary>
  /// The name is upper-cased before use, like every cache key.
  /// </summary>
  public static void UpdatePlayer (string name, string clan, string fraction, string avatarId, int guildInd, int rankInd) {
    AppUtils.Assert(!string.IsNullOrEmpty(name), "Name cant be null");
    name = name.ToUpper();
    // Builds a new full model, replacing any cached entry rather than updating its fields.
    var info = new PlayerShortModel(name, avatarId, fraction, clan, guildInd, rankInd);
    if (_nameToShortInfo.ContainsKey(name)) {
      _nameToShortInfo[name] = info;
    }
    else {
      _nameToShortInfo.Add(name, info);
    }
  }

  /// <summary>
  /// Clears the own entry first. If the entry is then absent, it is fetched through GetAvatar with
  /// no view, and the new id is applied when that completes. The own-avatar event fires only when
  /// an entry is found.
  /// </summary>
  public static void UpdateOwnAvatar (string newAvatar) {
    PlayerShortModel player;
    ResetPlayersAvatar();
    if (!_nameToShortInfo.TryGetValue(PlayerModel.CurrPlayerName.ToUpper(), out player)) {
      // For a non-alien name, this callback runs only after the batch reply has filled the cache,
      // so the lookup inside it can find the entry.
      GetAvatar(PlayerModel.CurrPlayerName, null, (avatar) => {
        if (_nameToShortInfo.TryGetValue(PlayerModel.CurrPlayerName.ToUpper(), out player)) {
          player.UpdateAvatarId((newAvatar));
          if (OnOwnAvatarChanged != null) {
            OnOwnAvatarChanged();
          }
        }
      });
      return;
    }
    player.UpdateAvatarId((newAvatar));
    if (OnOwnAvatarChanged != null) {
      OnOwnAvatarChanged();
    }
  }
}
