// Stands in for the game's server: its accounts and players' data, kept in a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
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
        /// What the player's data holds beyond or instead of the starting data of every new player
        /// (null for none); once Changed (by a command), the player's whole data.
        /// </summary>
        public JsonData Data;
        public bool Changed;
    }

    /// <summary>
    /// players.json: {"players": [{"login", "password", "name", "email", "clientRole", "data"}]},
    /// where "clientRole" (0, a plain player, when missing) is the number of the client's
    /// ClientRoleType and "data" what the player's data (its bases, resources and the rest) holds
    /// beyond or instead of the starting data in newPlayer.json: each of its objects is laid over the
    /// object of the same key there, anything else (a list, a number) takes the place of the
    /// starting data's. A registration is written back to the file; the changes that the commands
    /// make are kept while the server runs (written only with a registration).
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

        /// <summary>The accounts, in the order of the file and then of registration.</summary>
        public List<PlayerRecord> All()
        {
            lock (_players)
                return new List<PlayerRecord>(_players);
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
        /// e-mail) from its account, each mission's "nextUpdateIn" (milliseconds after the answer) given as its
        /// "nextUpdateDate", the time that a waiting mission's timer counts down (WaitingMissionBattleView.cs:101),
        /// and its "buffs" packed as the client reads them: "buffsCompressed",
        /// base64 of their gzipped JSON (BuffsDeserializer.cs:30-41).
        /// </summary>
        public JsonData GetServerReadyData(PlayerRecord player)
        {
            JsonData data = GetData(player);
            data["personalData"] = GetPersonalData(player);
            if (data.ContainsKey("missions"))
                foreach (JsonData mission in data["missions"])
                    if (mission.ContainsKey("nextUpdateIn"))
                        mission["nextUpdateDate"] = Commands.Now() + (int)mission["nextUpdateIn"];
            if (data.ContainsKey("buffs"))
            {
                var buffs = new JsonData();
                buffs["buffs"] = data["buffs"];
                var packed = new MemoryStream();
                using (var gzip = new GZipStream(packed, CompressionMode.Compress))
                {
                    byte[] json = Encoding.UTF8.GetBytes(buffs.ToJson());
                    gzip.Write(json, 0, json.Length);
                }
                data["buffsCompressed"] = Convert.ToBase64String(packed.ToArray());
            }
            return data;
        }

        /// <summary>
        /// The player's personal data from its account: its "name" and "email".
        /// </summary>
        public JsonData GetPersonalData(PlayerRecord player)
        {
            var personalData = new JsonData();
            personalData["name"] = player.Name;
            personalData["email"] = player.Email;
            return personalData;
        }

        /// <summary>
        /// The player's mail storage: "mail" in its data, with "contactLists" (the "COMMON" and
        /// "IGNORE" names) and "mailBoxes" (letters by the number of the client's MailBoxType);
        /// when it has none, empty lists and an empty archive, the box whose list the client keeps only when it comes
        /// (MailController.cs:104-113, read by MailModel.cs:175, 294).
        /// </summary>
        public JsonData GetMail(PlayerRecord player)
        {
            JsonData data = GetData(player);
            if (data.ContainsKey("mail"))
                return data["mail"];

            var contacts = new JsonData();
            contacts["COMMON"] = new JsonData();
            contacts["COMMON"].SetJsonType(JsonType.Array);
            contacts["IGNORE"] = new JsonData();
            contacts["IGNORE"].SetJsonType(JsonType.Array);
            var mail = new JsonData();
            mail["contactLists"] = contacts;
            mail["mailBoxes"] = new JsonData();
            mail["mailBoxes"]["2"] = JsonMapper.ToObject("{\"items\": []}"); // MailBoxType.ARCHIVED
            return mail;
        }

        /// <summary>
        /// A copy of the player's data: the starting data with the player's own laid over it. The player's own is
        /// written anew each time: JsonData.ToJson() keeps the text of its first call, without the later changes deeper in it.
        /// </summary>
        public JsonData GetData(PlayerRecord player)
        {
            JsonData data = JsonMapper.ToObject(File.ReadAllText(_newPlayerPath));
            var own = new JsonWriter();
            lock (_players)
            {
                if (player.Data != null)
                {
                    player.Data.ToJson(own);
                    LayOver(data, JsonMapper.ToObject(own.ToString()));
                }
            }
            return data;
        }

        /// <summary>
        /// Changes the player's data: the change is given the player's whole data, which it edits, and
        /// gives back an error code (null when it has changed it).
        /// </summary>
        public string Change(PlayerRecord player, Func<JsonData, string> change)
        {
            lock (_players)
            {
                if (!player.Changed)
                {
                    player.Data = GetData(player);
                    player.Changed = true;
                }
                return change(player.Data);
            }
        }

        static void LayOver(JsonData data, JsonData own)
        {
            foreach (string key in own.Keys)
            {
                if (own[key] != null && own[key].IsObject && data.ContainsKey(key) && data[key] != null && data[key].IsObject)
                    LayOver(data[key], own[key]);
                else
                    data[key] = own[key];
            }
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
