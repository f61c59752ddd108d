// Stands in for the game's server: its accounts and players' data, kept in a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;

namespace GameServer
{
    public sealed class PlayerRecord
    {
        public string Login;
        public string Password;
        public string Name;
        public string Email;
        public int ClientRole;
        /// <summary>
        /// The player's own data; null while it is the starting data of every new player.
        /// </summary>
        public JsonData Data;
    }

    /// <summary>
    /// players.json: {"players": [{"login", "password", "name", "email", "clientRole", "data"}]},
    /// where "clientRole" (0, a plain player, when missing) is the number of the client's
    /// ClientRoleType and "data" the player's bases, resources and the rest (when missing, the
    /// starting data in newPlayer.json). A registration is written back to the file.
    /// </summary>
    public sealed class PlayerStore
    {
        readonly string _path;
        readonly string _newPlayerPath;
        readonly List<PlayerRecord> _players = new List<PlayerRecord>();

        public PlayerStore(string path, string newPlayerPath)
        {
            _path = path;
            _newPlayerPath = newPlayerPath;

            JsonData file = JsonMapper.ToObject(File.ReadAllText(path));
            foreach (JsonData entry in file["players"])
            {
                _players.Add(new PlayerRecord
                {
                    Login = (string)entry["login"],
                    Password = (string)entry["password"],
                    Name = (string)entry["name"],
                    Email = entry.ContainsKey("email") ? (string)entry["email"] : string.Empty,
                    ClientRole = entry.ContainsKey("clientRole") ? (int)entry["clientRole"] : 0,
                    Data = entry.ContainsKey("data") ? entry["data"] : null,
                });
            }
        }

        public PlayerRecord Find(string login)
        {
            lock (_players)
                return _players.Find(player => player.Login == login);
        }

        /// <summary>
        /// A new account, or null when the login or the name is taken or either is empty.
        /// </summary>
        public PlayerRecord Register(string login, string password, string name, string email)
        {
            lock (_players)
            {
                if (login.Length == 0 || name.Length == 0 ||
                    _players.Exists(player => player.Login == login || string.Equals(player.Name, name, StringComparison.OrdinalIgnoreCase)))
                {
                    return null;
                }

                var record = new PlayerRecord { Login = login, Password = password, Name = name, Email = email };
                _players.Add(record);
                Save();
                return record;
            }
        }

        /// <summary>
        /// The server-ready answer's data for the player: its data with "personalData" (name and
        /// e-mail) from its account.
        /// </summary>
        public JsonData GetServerReadyData(PlayerRecord player)
        {
            JsonData data = JsonMapper.ToObject(player.Data != null ? player.Data.ToJson() : File.ReadAllText(_newPlayerPath));
            var personalData = new JsonData();
            personalData["name"] = player.Name;
            personalData["email"] = player.Email;
            data["personalData"] = personalData;
            return data;
        }

        /// <summary>
        /// The player's mail storage: "mail" in its data, with "contactLists" (the "COMMON" and
        /// "IGNORE" names) and "mailBoxes" (letters by the number of the client's MailBoxType);
        /// empty lists and no mailboxes when it has none.
        /// </summary>
        public JsonData GetMail(PlayerRecord player)
        {
            if (player.Data != null && player.Data.ContainsKey("mail"))
                return JsonMapper.ToObject(player.Data["mail"].ToJson());

            var contacts = new JsonData();
            contacts["COMMON"] = new JsonData();
            contacts["COMMON"].SetJsonType(JsonType.Array);
            contacts["IGNORE"] = new JsonData();
            contacts["IGNORE"].SetJsonType(JsonType.Array);
            var mail = new JsonData();
            mail["contactLists"] = contacts;
            mail["mailBoxes"] = new JsonData();
            mail["mailBoxes"].SetJsonType(JsonType.Object);
            return mail;
        }

        void Save()
        {
            var list = new JsonData();
            list.SetJsonType(JsonType.Array);
            foreach (var player in _players)
            {
                var entry = new JsonData();
                entry["login"] = player.Login;
                entry["password"] = player.Password;
                entry["name"] = player.Name;
                entry["email"] = player.Email;
                if (player.ClientRole != 0)
                    entry["clientRole"] = player.ClientRole;
                if (player.Data != null)
                    entry["data"] = player.Data;
                list.Add(entry);
            }
            var file = new JsonData();
            file["players"] = list;

            var writer = new JsonWriter { PrettyPrint = true };
            file.ToJson(writer);
            File.WriteAllText(_path, writer.ToString());
        }
    }
}
