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

        // The client's error codes.
        const string WrongPassword = "WRONG_PASSWORD";
        const string ExpiredSession = "EXPIRED_SESSION";
        const string UnsupportedRequest = "UNSUPPORTED_REQUEST";
        const string RegistrationInvalidData = "REGISTRATION_INVALID_DATA";

        readonly PlayerStore _players;
        // Session ids given at sign-in ("clientID"), by which a dropped connection signs in again.
        readonly Dictionary<string, PlayerRecord> _sessions = new Dictionary<string, PlayerRecord>();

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
                case SendMessageOnChat:
                    answer = AnswerChat(session);
                    break;
                default:
                    Console.Error.WriteLine("Game server: no answer for command " + command);
                    answer = Failure(UnsupportedRequest);
                    break;
            }

            answer["cmd"] = command;
            if (request.ContainsKey("messageId"))
                answer["messageId"] = (string)request["messageId"];
            answer["servt"] = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
            return answer;
        }

        /// <summary>
        /// Sign-in by "name" and "password"; with "autoCreate" the account is made first, under
        /// the nick given as "username" and the "email" (refused when the login or nick is taken).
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
                if (player == null || player.Password != password)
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
        /// A chat subscription or message of a signed-in player is taken; no other player is here
        /// to read it, so nothing is sent on.
        /// </summary>
        JsonData AnswerChat(Session session)
        {
            return session.Player == null ? Failure(ExpiredSession) : Success();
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
