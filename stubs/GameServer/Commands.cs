// Stands in for the game's server: the answers to the client's commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;

namespace GameServer
{
    /// <summary>
    /// What the server knows of one connection: the player signed in on it.
    /// </summary>
    public sealed class Session
    {
        public PlayerRecord Player;
        /// <summary>Writes a message to this connection unasked (a push).</summary>
        public Action<JsonData> Push;
        /// <summary>The chat channels subscribed to on this connection ("type/to").</summary>
        public readonly HashSet<string> ChatChannels = new HashSet<string>();
    }

    /// <summary>
    /// Answers each command from what the client sent and what the player store holds. A request
    /// carries "cmd" (the number of the client's ServerCommand) and "messageId"; its answer repeats
    /// both, with "success", "error" on a failure and "servt" (the server's time in milliseconds
    /// since 1970).
    /// </summary>
    public sealed class Commands
    {
        // The numbers of the client's ServerCommand members that this server answers.
        const int ChatSubscribe = 41;
        const int ClanBuySkill = 44;
        const int ClanInviteWithdraw = 50;
        const int GetCurrentUserInRating = 111;
        const int Heartbeat = 135;
        const int InternalMailGetStorage = 144;
        const int Login = 157;
        const int LoginBasedOnWebSessionId = 158;
        const int ProfileGetOtherUserAvatars = 231;
        const int ProfileGetPersonalData = 232;
        const int ProfileGetProfileData = 233;
        const int SendMessageOnChat = 265;
        const int ServerReady = 266;

        // The client's AuthType of a sign-in through the game portal.
        const int PortalSignIn = 15;

        // The client's error codes.
        const string WrongPassword = "WRONG_PASSWORD";
        const string ExpiredSession = "EXPIRED_SESSION";
        const string UnsupportedRequest = "UNSUPPORTED_REQUEST";
        const string RegistrationInvalidData = "REGISTRATION_INVALID_DATA";
        const string UnknownError = "UNKNOWN_ERROR";
        const string NotEnoughResources = "NOT_ENOUGH_RESOURCES";

        readonly PlayerStore _players;
        // The clan skills config that the server serves (configClanSkills.json): the skills' levels and prices.
        readonly JsonData _clanSkills;
        // Session ids given at sign-in ("clientID"), by which a dropped connection signs in again.
        readonly Dictionary<string, PlayerRecord> _sessions = new Dictionary<string, PlayerRecord>();
        // The connections with a signed-in player, to which chat messages are passed.
        readonly List<Session> _online = new List<Session>();

        // The command of a chat message pushed to a client, and the client's
        // ChatController.ChatType of a personal message.
        const int PushChatMessage = 239;
        const int PersonalChat = 1;

        /// <param name="configFolder">The folder of the configs served as common.zip.</param>
        public Commands(PlayerStore players, string configFolder)
        {
            _players = players;
            _clanSkills = JsonMapper.ToObject(File.ReadAllText(Path.Combine(configFolder, "configClanSkills.json")))["clanSkills"];
        }

        public JsonData Answer(JsonData request, Session session)
        {
            int command = request.ContainsKey("cmd") ? (int)request["cmd"] : -1;
            JsonData answer;
            switch (command)
            {
                case Login:
                    answer = AnswerLogin(request, session);
                    break;
                case LoginBasedOnWebSessionId:
                    answer = AnswerSessionLogin(request, session);
                    break;
                case ServerReady:
                    answer = AnswerServerReady(session);
                    break;
                case Heartbeat:
                    answer = Success();
                    break;
                case InternalMailGetStorage:
                    answer = AnswerMailStorage(session);
                    break;
                case ChatSubscribe:
                    answer = AnswerChatSubscribe(request, session);
                    break;
                case SendMessageOnChat:
                    answer = AnswerChatMessage(request, session);
                    break;
                case ClanInviteWithdraw:
                    answer = AnswerClanInviteWithdraw(request, session);
                    break;
                case ClanBuySkill:
                    answer = AnswerClanBuySkill(request, session);
                    break;
                case GetCurrentUserInRating:
                    answer = AnswerRatingPage(request, session);
                    break;
                case ProfileGetOtherUserAvatars:
                    answer = AnswerOtherUsers(request, session);
                    break;
                case ProfileGetPersonalData:
                    answer = AnswerPersonalData(session);
                    break;
                case ProfileGetProfileData:
                    answer = AnswerProfileData(session);
                    break;
                default:
                    Console.Error.WriteLine("Game server: no answer for command " + command);
                    answer = Failure(UnsupportedRequest);
                    break;
            }

            answer["cmd"] = command;
            if (request.ContainsKey("messageId"))
                answer["messageId"] = (string)request["messageId"];
            answer["servt"] = Now();
            return answer;
        }

        /// <summary>
        /// The connection has ended: nothing more is passed to it.
        /// </summary>
        public void Leave(Session session)
        {
            lock (_online)
                _online.Remove(session);
        }

        /// <summary>
        /// Sign-in by "name" and "password"; with "autoCreate" the account is made first, under
        /// the nick given as "username" and the "email" (refused when the login or nick is taken).
        /// Through the game portal ("type" 15) the password is the portal's hash, which only the
        /// portal can check: its word is taken, and the account must exist.
        /// </summary>
        JsonData AnswerLogin(JsonData request, Session session)
        {
            string login = GetString(request, "name");
            string password = GetString(request, "password");

            PlayerRecord player;
            if (request.ContainsKey("autoCreate") && (bool)request["autoCreate"])
            {
                player = _players.Register(login, password, GetString(request, "username"), GetString(request, "email"));
                if (player == null)
                    return Failure(RegistrationInvalidData);
            }
            else
            {
                player = _players.Find(login);
                bool viaPortal = request.ContainsKey("type") && (int)request["type"] == PortalSignIn;
                if (player == null || (player.Password != password && !viaPortal))
                    return Failure(WrongPassword);
            }

            return SignIn(player, session);
        }

        /// <summary>
        /// Sign-in again with the session id given at the first sign-in ("siteClientId").
        /// </summary>
        JsonData AnswerSessionLogin(JsonData request, Session session)
        {
            PlayerRecord player;
            lock (_sessions)
            {
                if (!_sessions.TryGetValue(GetString(request, "siteClientId"), out player))
                    return Failure(ExpiredSession);
            }
            return SignIn(player, session);
        }

        JsonData SignIn(PlayerRecord player, Session session)
        {
            session.Player = player;
            lock (_online)
            {
                if (!_online.Contains(session))
                    _online.Add(session);
            }
            string sessionId = Guid.NewGuid().ToString();
            lock (_sessions)
                _sessions[sessionId] = player;

            JsonData answer = Success();
            answer["clientID"] = sessionId;
            answer["clientRole"] = player.ClientRole;
            return answer;
        }

        /// <summary>
        /// The signed-in player's data: its name and e-mail, its bases, resources and the rest
        /// that the client's models read at sign-in. Of what the accounts of players.json hold beyond a
        /// new player's: "clan" (its name, "clanMembers" and outgoing "clanInvites": ClanController.UpdateClan,
        /// shown by the clan window, ClanView.Init; its name is the player's clan on a rating row, RatingPage.cs:98);
        /// "diplomacy"'s "unions" (with a base, which the union's item shows, DiplomacyRelationView.UpdateAsteroidView)
        /// and "unionOffers" (DiplomacyService.UpdateDiplomacy, shown by the diplomacy screen,
        /// DiplomacyRelationsView.UpdateView); "quests" (a started quest not yet viewed is listed for a notification,
        /// QuestNotificationsManager.OnLogin, with its config in configQuests.json and its texts in the quests'
        /// localization, QuestModel.Config and ViewConfig); credits in "resources" (the clan skills' price).
        /// </summary>
        JsonData AnswerServerReady(Session session)
        {
            if (session.Player == null)
                return Failure(ExpiredSession);

            JsonData answer = _players.GetServerReadyData(session.Player);
            answer["success"] = true;
            return answer;
        }

        /// <summary>
        /// The player's mail: its contact lists and mailboxes ("mail" in its data; none for a
        /// player without mail).
        /// </summary>
        JsonData AnswerMailStorage(Session session)
        {
            if (session.Player == null)
                return Failure(ExpiredSession);

            JsonData mail = _players.GetMail(session.Player);
            JsonData answer = Success();
            answer["data"] = mail;
            return answer;
        }

        /// <summary>
        /// A subscription to the chat channel of "type" (and "to", a group's id).
        /// </summary>
        JsonData AnswerChatSubscribe(JsonData request, Session session)
        {
            if (session.Player == null)
                return Failure(ExpiredSession);

            lock (_online)
                session.ChatChannels.Add(GetString(request, "type") + "/" + GetString(request, "to"));
            return Success();
        }

        /// <summary>
        /// A chat message is passed on as the client's chat push: a personal one to its addressee
        /// ("to", a player's name) and its sender, any other to every subscriber of its channel
        /// and the players of its "usersList".
        /// </summary>
        JsonData AnswerChatMessage(JsonData request, Session session)
        {
            if (session.Player == null)
                return Failure(ExpiredSession);

            int type = request.ContainsKey("type") ? (int)request["type"] : 0;
            string channel = type + "/" + GetString(request, "to");
            var names = new List<string> { session.Player.Name };
            if (type == PersonalChat)
                names.Add(GetString(request, "to"));
            else if (request.ContainsKey("usersList"))
                foreach (JsonData name in request["usersList"])
                    names.Add(name.ToString());

            var message = new JsonData();
            message["cmd"] = PushChatMessage;
            message["type"] = type;
            message["from"] = session.Player.Name;
            if (request.ContainsKey("to"))
                message["to"] = GetString(request, "to");
            message["body"] = GetString(request, "body");
            message["date"] = Now();
            message["role"] = session.Player.ClientRole;
            message["servt"] = Now();

            List<Session> readers;
            lock (_online)
            {
                readers = _online.FindAll(reader => (type != PersonalChat && reader.ChatChannels.Contains(channel)) ||
                    names.Exists(name => string.Equals(name, reader.Player.Name, StringComparison.OrdinalIgnoreCase)));
            }
            foreach (var reader in readers)
                reader.Push(message);
            return Success();
        }

        /// <summary>
        /// An invite of the player's clan withdrawn (ClanController.SendInviteWithdraw, from the invite's row,
        /// ClanInviteView.OnWithdrawConfirmed): the invited player's "username" leaves the clan's "clanInvites",
        /// the clan's outgoing invites that the sign-in reads (ClanController.UpdateClan).
        /// </summary>
        JsonData AnswerClanInviteWithdraw(JsonData request, Session session)
        {
            if (session.Player == null)
                return Failure(ExpiredSession);

            string name = GetString(request, "username");
            string error = _players.Change(session.Player, data =>
            {
                JsonData invites = data.ContainsKey("clan") && data["clan"].ContainsKey("clanInvites") ? data["clan"]["clanInvites"] : null;
                for (int i = 0; invites != null && i < invites.Count; i++)
                {
                    if (string.Equals((string)invites[i], name, StringComparison.OrdinalIgnoreCase))
                    {
                        ((IList)invites).RemoveAt(i);
                        return null;
                    }
                }
                return UnknownError;
            });
            return error == null ? Success() : Failure(error);
        }

        /// <summary>
        /// A level of a clan skill bought for the player's clan (ClanController.SendBuySkill: "clanSkill" and the
        /// "level" after the clan's), at the price of that level in the clan skills config (the one that the
        /// client's confirmation shows, ClanView.OnBuySkillClick), paid from the player's "resources" (the
        /// config's price is in credits, which the player holds, Entity.cs:372): the clan's "clanSkills", which
        /// the sign-in reads (ClanController.UpdateClan), get the level.
        /// </summary>
        JsonData AnswerClanBuySkill(JsonData request, Session session)
        {
            if (session.Player == null)
                return Failure(ExpiredSession);

            string skill = GetString(request, "clanSkill");
            string level = GetString(request, "level");
            if (!_clanSkills.ContainsKey(skill) || !_clanSkills[skill]["clanSkillLevels"].ContainsKey(level))
                return Failure(UnknownError);
            JsonData price = _clanSkills[skill]["clanSkillLevels"][level]["price"]["countables"];

            string error = _players.Change(session.Player, data =>
            {
                if (!data.ContainsKey("clan"))
                    return UnknownError;
                JsonData countables = data["resources"]["countables"];
                foreach (string kind in price.Keys)
                {
                    if (!countables.ContainsKey(kind) || (int)countables[kind] < (int)price[kind])
                        return NotEnoughResources;
                }
                foreach (string kind in price.Keys)
                    countables[kind] = (int)countables[kind] - (int)price[kind];

                JsonData clan = data["clan"];
                if (!clan.ContainsKey("clanSkills"))
                {
                    clan["clanSkills"] = new JsonData();
                    clan["clanSkills"].SetJsonType(JsonType.Array);
                }
                foreach (JsonData bought in clan["clanSkills"])
                {
                    if ((string)bought["name"] == skill)
                    {
                        bought["level"] = int.Parse(level);
                        return null;
                    }
                }
                var entry = new JsonData();
                entry["name"] = skill;
                entry["level"] = int.Parse(level);
                clan["clanSkills"].Add(entry);
                return null;
            });
            return error == null ? Success() : Failure(error);
        }

        /// <summary>
        /// The rating's page that holds the player, which the rating window asks for as it opens and as its filter or
        /// sorting changes (RatingController.RequestPage, RatingView.InitInstance): the accounts of the store in their
        /// order, as many as the page holds ("count") from the start of the player's page, which the client works out
        /// from the player's place ("index", RatingPage.cs:56-70); "count" in the answer is the number of accounts.
        /// Each row holds what the page reads of it (RatingPage.cs:97-125): the name, the name of the player's clan
        /// ("clanName", which the row shows, RatingRecordView.Show), its fraction, which the page keeps as the player's
        /// (RatingPage.cs:98, 133), its generals' levels summed (RatingField.cs:16), its first base's
        /// place, and no victories, robberies, captures or destroyed alien bases, of which the store keeps no count.
        /// </summary>
        JsonData AnswerRatingPage(JsonData request, Session session)
        {
            if (session.Player == null)
                return Failure(ExpiredSession);

            List<PlayerRecord> players = _players.All();
            int index = players.IndexOf(session.Player);
            int pageSize = (int)request["count"];
            var rows = new JsonData();
            rows.SetJsonType(JsonType.Array);
            for (int i = index / pageSize * pageSize; i < players.Count && rows.Count < pageSize; i++)
            {
                JsonData data = _players.GetData(players[i]);
                var row = new JsonData();
                row["name"] = players[i].Name;
                if (data.ContainsKey("clan"))
                    row["clanName"] = data["clan"]["name"];
                row["fraction"] = data["fraction"]["fraction"];
                int lords = 0;
                foreach (JsonData lord in data["lords"])
                    lords += (int)lord["level"];
                row["lords"] = lords;
                JsonData location = data["bases"][0]["location"];
                row["lat"] = location["lat"];
                row["lng"] = location["lng"];
                row["overall"] = 0;
                row["arenaWins"] = 0;
                row["enemyBaseSuccessfulAttacks"] = 0;
                row["capturedAsteroids"] = 0;
                row["destroyedAlienBases"] = 0;
                rows.Add(row);
            }

            JsonData answer = Success();
            answer["index"] = index;
            answer["count"] = players.Count;
            answer["ratingRows"] = rows;
            return answer;
        }

        /// <summary>
        /// The player's own personal data, which the player's profile asks for first as it opens (ProfileView2.Init,
        /// ProfileController2.SendGetPersonalData): its "name" and "email" (PersonalData.cs:21-22).
        /// </summary>
        JsonData AnswerPersonalData(Session session)
        {
            if (session.Player == null)
                return Failure(ExpiredSession);

            JsonData answer = Success();
            answer["data"] = _players.GetPersonalData(session.Player);
            return answer;
        }

        /// <summary>
        /// The player's own profile, which the profile asks for next (ProfileController2.SendGetProfileData): what
        /// ProfileData reads of it (ProfileData.cs:20-47), the player's place among the accounts, as the rating gives it
        /// ("index"), no statistics, of which the store keeps no count, no awards or gifts, and the avatars that the player
        /// uploaded ("customAvatars" in its data, none for a new player; see HttpFiles.UploadAvatar), which the avatar tab
        /// lists (ProfileData.cs:70-83). (The profile shows the
        /// player's own clan from the sign-in's, ProfileView2.cs:399, and its clan button opens the clan's window,
        /// ProfileView2.cs:434-440, as the general visualization config has a "Clans" section, without which clans are
        /// under development, ConfigGeneralVisualization.cs:624-631.)
        /// </summary>
        JsonData AnswerProfileData(Session session)
        {
            if (session.Player == null)
                return Failure(ExpiredSession);

            var statistics = new JsonData();
            statistics["index"] = _players.All().IndexOf(session.Player);
            statistics["overall"] = 0;
            statistics["arenaWins"] = 0;
            statistics["baseSuccessfulDefenses"] = 0;
            statistics["enemyBaseSuccessfulAttacks"] = 0;
            statistics["destroyedAlienBases"] = 0;
            statistics["capturedAsteroids"] = 0;
            var data = new JsonData();
            data["statistics"] = statistics;
            data["awards"] = new JsonData();
            data["awards"].SetJsonType(JsonType.Array);
            data["gifts"] = new JsonData();
            data["gifts"].SetJsonType(JsonType.Array);
            data["customAvatars"] = _players.GetData(session.Player)["customAvatars"];
            JsonData answer = Success();
            answer["data"] = data;
            return answer;
        }

        /// <summary>
        /// Other players' short info, which the client asks for by their names ("users", upper-cased) to show their avatars, clans
        /// and fractions (PlayerShortInfoManager.UpdateIdsDownloading), and before a robbery, capture or attack assistance to check
        /// the target's fraction (SendMissionWithCaptainsPopup.cs:539-575): for each name that is an account's (its case aside, as the
        /// client compares names upper-cased), what OnAvatarIdsReceived reads (PlayerShortInfoManager.cs:275-282): the account's
        /// name, the name of its clan (as on its rating row) and its fraction ("fraction" in its data); no avatar, of which the store
        /// keeps no choice, and no guild or rank. A name that is no account's is left out (the client then gives it no info).
        /// </summary>
        JsonData AnswerOtherUsers(JsonData request, Session session)
        {
            if (session.Player == null)
                return Failure(ExpiredSession);

            List<PlayerRecord> players = _players.All();
            var users = new JsonData();
            users.SetJsonType(JsonType.Array);
            foreach (JsonData name in request["users"])
            {
                PlayerRecord player = players.Find(account => string.Equals(account.Name, name.ToString(), StringComparison.OrdinalIgnoreCase));
                if (player == null)
                    continue;
                JsonData data = _players.GetData(player);
                var user = new JsonData();
                user["name"] = player.Name;
                if (data.ContainsKey("clan"))
                    user["clan"] = data["clan"]["name"];
                user["fraction"] = data["fraction"]["fraction"];
                users.Add(user);
            }
            JsonData answer = Success();
            answer["data"] = users;
            return answer;
        }

        internal static long Now()
        {
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
        }

        static string GetString(JsonData request, string key)
        {
            return request.ContainsKey(key) && request[key] != null ? request[key].ToString() : string.Empty;
        }

        static JsonData Success()
        {
            var answer = new JsonData();
            answer["success"] = true;
            return answer;
        }

        static JsonData Failure(string error)
        {
            var answer = new JsonData();
            answer["success"] = false;
            answer["error"] = error;
            return answer;
        }
    }
}
