/*
 * Holds the client's static arena state: the accessible arena battles, received invitations, quest
 * battles, the joined battle with its lobby players, the names invited from that lobby and the
 * general chosen for battle. Reset must run before any other member, because it creates every list
 * and Observable the rest reads or notifies. Mutators edit a list, then notify ModelObservable and
 * often a narrower observable or the OnBattlesChanged delegate, so views redraw. SetJoinedBattle
 * sets the player list to null until UpdatePlayers delivers one, and most player accessors treat
 * that null as an empty lobby.
 */
using AstroLords.Arena;
using System.Collections.Generic;
using Arena;
using Assets.Scripts.AstroLords.DialogsManager;
using AstroLords.Basa;
using AstroLords.Domain;
using AstroLords.Network.Invitations;
using AstroLords.Observers;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Common;

public class ArenaModel: Observable
{ 
    public const long ArenaBattlesUpdateInterval = 9793;

    #region Arena battles

    /// <summary>
    /// UpdateBattles assigns the caller's list here by reference, so RemoveBattle later edits that
    /// same instance in place.
    /// </summary>
    private static List<PresetBattleModel> _arenaAccessibleBattles;

    /// <summary>
    /// A plain delegate field, so any code can assign or invoke it. UpdateBattles, RemoveBattle,
    /// RemoveInvitation and RemoveQuestBattle raise it, each before notifying ModelObservable.
    /// RemoveBattle raises it twice, once through RemoveQuestBattle.
    /// </summary>
    public static System.Action OnBattlesChanged;
    public static long LastArenaBattlesUpdateTime;

    public static IEnumerable<PresetBattleModel> ArenaAccessibleBattles
    {
        get { return _arenaAccessibleBattles; }
    }

    /// <summary>
    /// The index must lie in 0..ArenaBattlesCount-1, or the List indexer throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public static PresetBattleModel GetArenaBattle(int ind)
    {
        return _arenaAccessibleBattles[ind];
    }

    /// <summary>
    /// Searches the accessible list first, then the battle joined before the current one, so an id
    /// still resolves after the player leaves or switches battles and the old one is no longer
    /// listed. Returns null when neither matches.
    /// </summary>
    public static PresetBattleModel GetArenaBattle(string id)
    {
        foreach (PresetBattleModel prb in _arenaAccessibleBattles)
            if (prb.ExistingId == id)
                return prb;

        if (_prevJoinedBattle != null && _prevJoinedBattle.ExistingId == id)
            return _prevJoinedBattle;

        return null;
    }

    public static int ArenaBattlesCount
    {
        get { return _arenaAccessibleBattles.Count; }
    }

    #endregion

    #region Invitations

    /// <summary>
    /// AddInvitation keeps at most one entry per owner name here.
    /// </summary>
    private static List<PresetBattleModel> _invitations;

    /// <summary>
    /// массив игроков, кому мы отправили приглашение
    /// </summary>
    private static Observable _outcomingInvitationsObservable;

    /// <summary>
    /// Names invited from the joined lobby, newest first. Reset builds OutcomingInvites over this
    /// list each time it recreates the list.
    /// </summary>
    private static List<string> _outcomingInvites;
    public static ReadonlyList<string> OutcomingInvites;
    
    /// <summary>
    /// Holds -1 until OnBetTakenFromBase stores a base id; Reset does not restore it.
    /// </summary>
    private static long _betTakenFromBase = -1;

    public static IEnumerable<PresetBattleModel> Invitations { get { return _invitations; } }

    public static PresetBattleModel GetInvitation(int ind)
    {
        return _invitations[ind];
    }

    public static PresetBattleModel GetInvitation(string id)
    {
        foreach (PresetBattleModel prb in _invitations)
            if (prb.ExistingId == id)
                return prb;

        return null;
    }

    public static int InvitationsCount
    {
        get { return _invitations.Count; }
    }

    /// <summary>
    /// Replaces any earlier invitation from the same owner and appends the new one. Example: [A1,
    /// B1] plus A2 gives [B1, A2]. ModelObservable is notified before the onInviteReceived
    /// subscribers run.
    /// </summary>
    public static void AddInvitation(PresetBattleModel invitation)
    {
        var invitationOwnerName = invitation.OwnerName;
        var invitationIndex = -1;
        for (int i = 0; i < _invitations.Count; ++i)
        {
            if (_invitations[i].OwnerName == invitationOwnerName)
            {
                invitationIndex = i;
                break;
            }
        }

        if (invitationIndex != -1)
        {
            _invitations.RemoveAt(invitationIndex);
        }
        
        _invitations.Add(invitation);
        ModelObservable.NotifyObservers();
        if (onInviteReceived != null)
            onInviteReceived(invitation);
    }

    public static IObservable OutcomingInvitationsObservable
    {
        get { return _outcomingInvitationsObservable; }
    }

    /// <summary>
    /// Moves the name to the front, and Remove drops any earlier copy, so a repeat invite leaves
    /// one entry. Example: [B, A] plus A gives [A, B].
    /// </summary>
    public static void AddOutcomingInvitation(string playerName)
    {
        _outcomingInvites.Remove(playerName);
        _outcomingInvites.Insert(0, playerName);

        _outcomingInvitationsObservable.NotifyObservers();
    }

    /// <summary>
    /// Runs only from UpdatePlayers, after the new player list is stored, so a name leaves the
    /// invited list once that player appears in the lobby.
    /// </summary>
    private static void RemoveJoinedFromOutcomingInvitations()
    {
        foreach (BattleLobbyPlayerModel player in _players)
        {
            _outcomingInvites.Remove(player.UserName);
        }

        _outcomingInvitationsObservable.NotifyObservers();
    }

    /// <summary>
    /// SetJoinedBattle calls this, so invitations sent from an earlier lobby do not carry over into
    /// the new one.
    /// </summary>
    private static void ClearOutcomingInvitations()
    {
        _outcomingInvites.Clear();
        _outcomingInvitationsObservable.NotifyObservers();
    }

    /// <summary>
    /// AddInvitation raises this after the list and ModelObservable are updated, passing the new
    /// invitation.
    /// </summary>
    public static event System.Action<PresetBattleModel> onInviteReceived;

    #endregion

    #region Quest battles

    private static List<PresetBattleModel> _questBattles;

    public static IEnumerable<PresetBattleModel> QuestBattles { get { return _questBattles; } }

    public static int QuestBattlesCount
    {
        get { return _questBattles.Count; }
    }

    /// <summary>
    /// RemoveBattle also calls this, so removing an arena battle raises OnBattlesChanged and
    /// notifies ModelObservable more than once.
    /// </summary>
    public static void RemoveQuestBattle(string id)
    {
        for (int i = 0; i < _questBattles.Count; ++i)
        {
            if (_questBattles[i].ExistingId == id)
                _questBattles.RemoveAt(i);
        }

        if (OnBattlesChanged != null)
            OnBattlesChanged();

        ModelObservable.NotifyObservers();
    }

    public static PresetBattleModel GetQuestBattle(string id)
    {
        foreach (var prb in _questBattles)
            if (prb.ExistingId == id)
                return prb;

        return null;
    }

    public static PresetBattleModel GetQuestBattle(int i)
    {
        return _questBattles[i];
    }
    #endregion

    /// <summary>
    /// General change signal that most mutators here notify. Reset recreates it.
    /// </summary>
    public static Observable ModelObservable { get; private set; }

    #region Joined battle

    private static PresetBattleModel _joinedBattle;

    /// <summary>
    /// The setter returns early on an unchanged value, so JoinedBattleObservable fires only on a
    /// real change. The setter is private; other code goes through SetJoinedBattle.
    /// </summary>
    public static PresetBattleModel JoinedBattle
    {
        get { return _joinedBattle; }
        private set
        {
            if (_joinedBattle == value)
                return;

            _joinedBattle = value;
            JoinedBattleObservable.NotifyObservers();
        }
    }

    public static Observable JoinedBattleObservable { get; private set; }

    /// <summary>
    /// True as soon as any lobby player is InBattle or Dead. False while the list is null or empty.
    /// </summary>
    public static bool JoinedBattleStarted
    {
        get
        {
            if (_players == null)
                return false;

            foreach (BattleLobbyPlayerModel player in _players)
            {
                if (player.Status == BattleLobbyPlayerModel.StatusInBattle.Dead || player.Status == BattleLobbyPlayerModel.StatusInBattle.InBattle)
                    return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Gives string.Empty, not null, when no battle is joined.
    /// </summary>
    public static string JoinedBattleId
    {
        get
        {
            return JoinedBattle == null ? string.Empty : JoinedBattle.ExistingId;
        }
    }

    /// <summary>
    /// SetJoinedBattle stores the outgoing battle here on each change away from a non-null battle.
    /// Within this class only GetArenaBattle(string) reads it.
    /// </summary>
    private static PresetBattleModel _prevJoinedBattle;

    /// <summary>
    /// Reset and every effective SetJoinedBattle call set this to true; only RemoveRestrictions
    /// sets it to false.
    /// </summary>
    public static bool SearchRestrictionsExist { get; private set; }

    /// <summary>
    /// False after Reset or a join, until UpdatePlayers stores a list.
    /// </summary>
    public static bool JoinedBattlePlayersReceived { get; private set; }
    
    /// <summary>
    /// Null between SetJoinedBattle and the next UpdatePlayers, and an empty list right after
    /// Reset.
    /// </summary>
    private static List<BattleLobbyPlayerModel> _players;

    public static IEnumerable<BattleLobbyPlayerModel> Players { get { return _players; } }

    /// <summary>
    /// Needs a received list and 0 &lt;= ind &lt; PlayersCount. GetCurrPlayerInLobby meets this by
    /// looping to PlayersCount, which is 0 while the list is null.
    /// </summary>
    public static BattleLobbyPlayerModel GetPlayer(int ind)
    {
        return _players[ind];
    }

    public static BattleLobbyPlayerModel GetPlayer(string username)
    {
        if (_players == null)
            return null;

        foreach (BattleLobbyPlayerModel player in _players)
        {
            if (player.UserName == username)
                return player;
        }
        return null;
    }

    public static int PlayersCount
    {
        get { return _players != null ? _players.Count : 0; }
    }

    /// <summary>
    /// Counts only Searching and Ready players. Example: statuses Searching, Ready, InBattle give
    /// 2.
    /// </summary>
    public static int PlayersInQueueCount
    {
        get
        {
            if (_players == null)
                return 0;

            int res = 0;
            foreach (BattleLobbyPlayerModel player in _players)
            {
                if (player.Status == BattleLobbyPlayerModel.StatusInBattle.Searching || player.Status == BattleLobbyPlayerModel.StatusInBattle.Ready)
                    res++;
            }
            return res;
        }
    }

    /// <summary>
    /// Like the other player accessors, this one returns zero while _players is null after
    /// SetJoinedBattle.
    /// </summary>
    public static int GetPlayersCountByLobbyId(string lobbyId)
    {
        var res = 0;
        if (_players == null)
            return res;
        foreach(var player in _players)
        {
            if (player.LobbyId == lobbyId)
                res++;
        }
        return res;
    }

    public static Observable PlayersListObservable { get; private set; }

    #endregion

    /// <summary>
    /// Neither Reset nor SetJoinedBattle touches this id, so the chosen general carries over from
    /// one battle to the next.
    /// </summary>
    public static long CurrentGeneralIdForBattle { get; private set; }

    /// <summary>
    /// Notifies even when the id is unchanged, unlike the JoinedBattle setter.
    /// </summary>
    public static void SetGeneralForBattle(long lordId)
    {
        CurrentGeneralIdForBattle = lordId;
        CurrentGeneralIdForBattleObservable.NotifyObservers();
        ModelObservable.NotifyObservers();
    }

    /// <summary>
    /// Looks up the id among the current player's generals on every read, and gives null when no
    /// player is loaded.
    /// </summary>
    public static LordInfo CurrentGeneralForBattle
    {
        get
        {
            if (PlayerModel.CurrPlayer == null)
                return null;

            return PlayerModel.CurrPlayer.GetGeneralById(CurrentGeneralIdForBattle);
        }
    }

    public static Observable CurrentGeneralIdForBattleObservable { get; private set; }

    /// <summary>
    /// Builds new lists and observables, so observers on the old observables stop getting
    /// notifications and must subscribe again. JoinedBattle is cleared through its setter before
    /// JoinedBattleObservable is recreated. On the first call the value is already null and the
    /// setter returns before touching the uncreated observable. On later calls the old observable's
    /// subscribers are notified.
    /// </summary>
    public static void Reset()
    {
        _arenaAccessibleBattles = new List<PresetBattleModel>();
        _invitations = new List<PresetBattleModel>();
        _questBattles = new List<PresetBattleModel>();

        JoinedBattle = null;
        _prevJoinedBattle = null;
        SearchRestrictionsExist = true;
        JoinedBattlePlayersReceived = false;
        _players = new List<BattleLobbyPlayerModel> ();
        PlayersListObservable = new Observable();
        CurrentGeneralIdForBattleObservable = new Observable();

        ModelObservable = new Observable();

        _outcomingInvitationsObservable = new Observable();
        _outcomingInvites = new List<string>();
        OutcomingInvites = new ReadonlyList<string>(_outcomingInvites);
        JoinedBattleObservable = new Observable();
    }

    /// <summary>
    /// Stores the given list itself, not a copy, so later RemoveBattle calls change the caller's
    /// list.
    /// </summary>
    public static void UpdateBattles(List<PresetBattleModel> battles)
    {
        _arenaAccessibleBattles = battles;
        if (OnBattlesChanged != null)
            OnBattlesChanged();
        ModelObservable.NotifyObservers();
    }

    /// <summary>
    /// Removes the id from the accessible, invitation and quest lists. If it is the joined battle,
    /// it leaves through SetJoinedBattle(null), which also resets the player list and outgoing
    /// invites.
    /// </summary>
    public static void RemoveBattle(string id)
    {
        for (int i = 0; i < _arenaAccessibleBattles.Count; ++i)
        {
            if (_arenaAccessibleBattles[i].ExistingId == id)
                _arenaAccessibleBattles.RemoveAt(i);
        }
        RemoveInvitationPrivate(id);
        RemoveQuestBattle(id);

        if (JoinedBattle != null && JoinedBattle.ExistingId == id)
            SetJoinedBattle(null);

        if (OnBattlesChanged != null)
            OnBattlesChanged();
        ModelObservable.NotifyObservers();
    }

    public static void RemoveInvitation(string id)
    {
        RemoveInvitationPrivate(id);
        if (OnBattlesChanged != null)
            OnBattlesChanged();
        ModelObservable.NotifyObservers();
    }

    /// <summary>
    /// Shared by RemoveBattle and RemoveInvitation. It sends no notifications; its callers do.
    /// </summary>
    private static void RemoveInvitationPrivate(string id)
    {
        for (int i = 0; i < _invitations.Count; ++i)
        {
            if (_invitations[i].ExistingId == id)
                _invitations.RemoveAt(i);
        }
    }

    /// <summary>
    /// Passing the battle already joined returns without changes. Any other value resets lobby
    /// state: the old battle goes to _prevJoinedBattle and an unlisted quest battle is added to
    /// _questBattles. Restrictions are re-enabled, players become null until UpdatePlayers,
    /// outgoing invites are cleared and the search start becomes -1.
    /// </summary>
    public static void SetJoinedBattle(PresetBattleModel battle)
    {
        if (JoinedBattle == battle)
            return;

        if (JoinedBattle != null)
            _prevJoinedBattle = JoinedBattle;

        JoinedBattle = battle;

		if (battle != null && battle.Type == BattleType.Quest && GetQuestBattle(battle.ExistingId) == null)
			_questBattles.Add(battle);

        SearchRestrictionsExist = true;

        // Null rather than an empty list marks players as not yet received. The null-checking
        // accessors then report zero or nothing.
        _players = null;

        ClearOutcomingInvitations();

        JoinedBattlePlayersReceived = false;

        // SetStartSearchingTime notifies ModelObservable itself, so this method notifies it twice.
        SetStartSearchingTime(-1);
        
        ModelObservable.NotifyObservers();
        PlayersListObservable.NotifyObservers();
    }

    /// <summary>
    /// The list must be stored before RemoveJoinedFromOutcomingInvitations runs, because that
    /// method iterates _players.
    /// </summary>
    public static void UpdatePlayers(List<BattleLobbyPlayerModel> players)
    {
        _players = players;

        // После добавления игроков в лобби удаляю отправленные приглашения из списка отправленных
        RemoveJoinedFromOutcomingInvitations();
        JoinedBattlePlayersReceived = true;
        PlayersListObservable.NotifyObservers();
        ModelObservable.NotifyObservers();
    }

    /// <summary>
    /// Expects the logged-in player in the received lobby list, because GetCurrPlayerInLobby
    /// returns null otherwise. An unchanged flag returns without notifying.
    /// </summary>
    public static void SetPlayerReady(bool ready)
    {
        var player = GetCurrPlayerInLobby();
        if (player.IsReady == ready)
            return;
        player.SetReady(ready);

        PlayersListObservable.NotifyObservers();
        ModelObservable.NotifyObservers();
    }

    /// <summary>
    /// Matches lobby entries to the logged-in player by name. Returns null when the list is missing
    /// or the name is absent.
    /// </summary>
    public static BattleLobbyPlayerModel GetCurrPlayerInLobby()
    {
        for (int i = 0; i < PlayersCount; i++)
            if (GetPlayer(i).UserName == PlayerModel.CurrPlayer.Name)
                return GetPlayer(i);
        return null;
    }

    public static long StartSearching { get; private set; }

    /// <summary>
    /// Время (в ms) до окончания действия кнопки немедленного запуска боя (для Босса и VsAliens)
    /// </summary>
    public static long StartImmediatelyDelayRemainingTime
    {
        // Example: a configured delay of 30 s becomes 30000 ms. With StartSearching 100000 and
        // ServerTick 110000 the result is 20000. The value turns negative once the delay has
        // passed, and -1 is returned when no battle is joined.
        get
        {
            if (JoinedBattle == null)
                return -1;
            var startImmediatelyDelay = (long)(ConfigGeneralVisualization.Instance.GetStartImmediatelyDelayInSeconds(JoinedBattle.VsAlien) * 1000);
            var remainingTime = StartSearching + startImmediatelyDelay - AppGlobalVariables.ServerTick;
            return remainingTime;
        }
    }

    public static void SetStartSearchingTime(long time)
    {
        StartSearching = time;

        ModelObservable.NotifyObservers();
    }

    /// <summary>
    /// Returns the name of the first player flagged IsOwner, or an empty string when the list is
    /// null or has no owner.
    /// </summary>
    public static string GetJoinedBattleOwner()
    {
        if (_players == null)
            return string.Empty;

        foreach (BattleLobbyPlayerModel player in _players)
            if (player.IsOwner)
                return player.UserName;

        return string.Empty;
    }

    /// <summary>
    /// Hands the server time to each matching entry's own SetKicked. Observers are notified even
    /// when nothing matched or the list is null.
    /// </summary>
    public static void SetKicked(string username, long servt)
    {
        if (_players != null)
        for (int i = 0; i < _players.Count; ++i)
            if (_players[i].UserName == username)
                _players[i].SetKicked(servt);

        PlayersListObservable.NotifyObservers();
        ModelObservable.NotifyObservers();
    }

    /// <summary>
    /// Observers are notified even when no entry was removed.
    /// </summary>
    public static void RemovePlayer(string username)
    {
        if (_players != null)
        for (int i = 0; i < _players.Count; ++i)
            if (_players[i].UserName == username)
                _players.RemoveAt(i);

        PlayersListObservable.NotifyObservers();
        ModelObservable.NotifyObservers();
    }

    public static void RemoveRestrictions()
    {
        SearchRestrictionsExist = false;
        ModelObservable.NotifyObservers();
    }

    /// <summary>
    /// Only stores the id; no observer is notified.
    /// </summary>
    public static void OnBetTakenFromBase(long baseId)
    {
        _betTakenFromBase = baseId;
    }

    public static long BetTakenFromBase { get { return _betTakenFromBase; } }
}
