// Stands in for the game's server: the answers to the client's commands.
using System;
using System.Collections.Generic;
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
        const int Heartbeat = 135;
        const int InternalMailGetStorage = 144;
        const int Login = 157;
        const int LoginBasedOnWebSessionId = 158;
        const int SendMessageOnChat = 265;
        const int ServerReady = 266;

        // The client's AuthType of a sign-in through the game portal.
        const int PortalSignIn = 15;

        // The client's error codes.
        const string WrongPassword = "WRONG_PASSWORD";
        const string ExpiredSession = "EXPIRED_SESSION";
        const string UnsupportedRequest = "UNSUPPORTED_REQUEST";
        const string RegistrationInvalidData = "REGISTRATION_INVALID_DATA";

        readonly PlayerStore _players;
        // Session ids given at sign-in ("clientID"), by which a dropped connection signs in again.
        readonly Dictionary<string, PlayerRecord> _sessions = new Dictionary<string, PlayerRecord>();
        // The connections with a signed-in player, to which chat messages are passed.
        readonly List<Session> _online = new List<Session>();

        // The command of a chat message pushed to a client, and the client's
        // ChatController.ChatType of a personal message.
        const int PushChatMessage = 239;
        const int PersonalChat = 1;

        public Commands(PlayerStore players)
        {
            _players = players;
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
        /// that the client's models read at sign-in.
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

        static long Now()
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
