// Stands in for the game's config web server: the master config, the configs, the content bundles and the avatars, over HTTP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;
using LitJson;

namespace GameServer
{
    /// <summary>
    /// Answers GET requests with the files of the data folder's config, bundles and avatars folders at the
    /// same path (the query is ignored): config/master/configMaster.json, config/common/configVersion.json,
    /// bundles/checksums.txt, avatars/standard1.png, ... A path "X.zip" with no such file but a folder "X"
    /// gets a zip archive of that folder's files, as the client downloads its configs (config/common/common.zip,
    /// config/ui/EN.zip). A POST to avatars/ uploads an avatar (see UploadAvatar).
    /// In the master config, each version's game server ("port") and config server ("config") are
    /// given as this server listens, and so is every address under the config server's, there (the bundles)
    /// and in the zipped configs (the profile config's avatars).
    /// </summary>
    public sealed class HttpFiles
    {
        const string MasterConfigPath = "config/master/configMaster.json";
        const string AvatarsPath = "avatars/";
        // Each byte of a request one character, so that a posted file is read as it came.
        static readonly Encoding Bytes = Encoding.GetEncoding("ISO-8859-1");

        readonly string _root;
        readonly PlayerStore _players;
        // The avatars uploaded while the server runs, by id.
        readonly Dictionary<string, byte[]> _avatars = new Dictionary<string, byte[]>();
        int _tlsPort;
        string _configServerUrl;

        public HttpFiles(string root, PlayerStore players)
        {
            _root = Path.GetFullPath(root);
            _players = players;
        }

        JsonData ReadMasterConfig()
        {
            return JsonMapper.ToObject(File.ReadAllText(Path.Combine(_root, MasterConfigPath)));
        }

        /// <summary>
        /// The ports that the master config's first version names.
        /// </summary>
        public void ReadMasterConfigPorts(out int tlsPort, out int httpPort)
        {
            JsonData masterConfig = ReadMasterConfig();
            foreach (string version in masterConfig.Keys)
            {
                JsonData section = masterConfig[version];
                if (section.IsObject && section.ContainsKey("port"))
                {
                    tlsPort = (int)section["port"];
                    httpPort = new Uri((string)section["config"]).Port;
                    return;
                }
            }
            throw new InvalidDataException("The master config names no version with a port");
        }

        public void SetAddresses(int tlsPort, string configServerUrl)
        {
            _tlsPort = tlsPort;
            _configServerUrl = configServerUrl;
        }

        public void Serve(TcpClient client)
        {
            try
            {
                using (client)
                using (var stream = client.GetStream())
                {
                    var reader = new StreamReader(stream, Bytes);
                    string requestLine = reader.ReadLine();
                    string header;
                    int length = 0;
                    while (!string.IsNullOrEmpty(header = reader.ReadLine()))
                    {
                        // Of the headers only a posted body's length is of use here.
                        if (header.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                            length = int.Parse(header.Substring(15).Trim());
                    }

                    string[] parts = (requestLine ?? string.Empty).Split(' ');
                    byte[] body = null;
                    if (parts.Length >= 2 && parts[0] == "GET")
                        body = GetFile(parts[1]);
                    else if (parts.Length >= 2 && parts[0] == "POST" && parts[1] == "/" + AvatarsPath)
                    {
                        var form = new char[length];
                        reader.ReadBlock(form, 0, length);
                        body = UploadAvatar(new string(form));
                    }

                    string head = body != null
                        ? "HTTP/1.1 200 OK\r\nContent-Type: application/octet-stream\r\nContent-Length: " + body.Length
                        : "HTTP/1.1 404 Not Found\r\nContent-Length: 0";
                    byte[] headBytes = Encoding.ASCII.GetBytes(head + "\r\nConnection: close\r\n\r\n");
                    stream.Write(headBytes, 0, headBytes.Length);
                    if (body != null)
                        stream.Write(body, 0, body.Length);
                    stream.Flush();
                }
            }
            catch (IOException)
            {
                // The client went away.
            }
        }

        byte[] GetFile(string url)
        {
            int query = url.IndexOf('?');
            string path = Uri.UnescapeDataString(query >= 0 ? url.Substring(0, query) : url).TrimStart('/');
            // Only the configs, bundles and avatars are served: the certificate's key and the player store are not.
            if (!path.StartsWith("config/", StringComparison.Ordinal) && !path.StartsWith("bundles/", StringComparison.Ordinal)
                && !path.StartsWith(AvatarsPath, StringComparison.Ordinal) || path.Contains("..") || path.Contains("\\"))
                return null;

            if (path == MasterConfigPath)
                return Encoding.UTF8.GetBytes(GetMasterConfig());

            byte[] avatar;
            lock (_avatars)
            {
                if (path.StartsWith(AvatarsPath, StringComparison.Ordinal) && _avatars.TryGetValue(path.Substring(AvatarsPath.Length), out avatar))
                    return avatar;
            }

            string file = Path.Combine(_root, path);
            if (File.Exists(file))
                return File.ReadAllBytes(file);

            string folder = file.EndsWith(".zip", StringComparison.Ordinal) ? file.Substring(0, file.Length - 4) : null;
            if (folder != null && Directory.Exists(folder))
                return Zip(folder);

            Console.Error.WriteLine("Game server: no file for " + url);
            return null;
        }

        string GetMasterConfig()
        {
            JsonData masterConfig = ReadMasterConfig();
            foreach (string version in masterConfig.Keys)
            {
                JsonData section = masterConfig[version];
                if (section.IsObject && section.ContainsKey("port"))
                    section["port"] = _tlsPort;
            }
            return AsListening(masterConfig.ToJson());
        }

        /// <summary>
        /// The text with each version's config server, and every address under it, as this server listens.
        /// </summary>
        string AsListening(string text)
        {
            JsonData masterConfig = ReadMasterConfig();
            foreach (string version in masterConfig.Keys)
            {
                JsonData section = masterConfig[version];
                if (section.IsObject && section.ContainsKey("port"))
                    text = text.Replace((string)section["config"], _configServerUrl);
            }
            return text;
        }

        /// <summary>
        /// An avatar uploaded as ChangeAvatarController.UploadingAvatar posts it to the profile config's upload address: a form
        /// of the picture ("avatar_file") and the player's name ("name"). The picture is kept while the server runs under a new
        /// id, served under the download address with the id after it (PlayerShortInfoManager.GetAvatarTextureById), and the
        /// id is added to the player's "customAvatars", which its profile lists (AnswerProfileData, ProfileData.cs:76-79). The
        /// answer is the id ("guid") with "result" true (ChangeAvatarController.cs:135-149); a form without the picture or
        /// for no player is not found, which the client shows as a failed upload.
        /// </summary>
        byte[] UploadAvatar(string form)
        {
            string picture = FormPart(form, "avatar_file");
            PlayerRecord player = _players.All().Find(p => string.Equals(p.Name, FormPart(form, "name"), StringComparison.OrdinalIgnoreCase));
            if (picture == null || player == null)
                return null;

            string id = Guid.NewGuid().ToString("N");
            lock (_avatars)
                _avatars[id] = Bytes.GetBytes(picture);
            _players.Change(player, data =>
            {
                data["customAvatars"].Add(id);
                return null;
            });
            return Encoding.UTF8.GetBytes("{\"result\": true, \"guid\": \"" + id + "\"}");
        }

        /// <summary>
        /// The content of the multipart form's part of the name (null for none): the lines after its headers, up to the
        /// delimiter that the form's first line gives.
        /// </summary>
        static string FormPart(string form, string name)
        {
            string delimiter = "\r\n" + form.Substring(0, Math.Max(form.IndexOf('\r'), 0));
            Match part = Regex.Match(form, "; name=\"" + name + "\"[^\r\n]*\r\n(?:[^\r\n]+\r\n)*\r\n(.*?)" + Regex.Escape(delimiter),
                RegexOptions.Singleline);
            return part.Success ? part.Groups[1].Value : null;
        }

        /// <summary>
        /// The folder's files, stored uncompressed, each with its size and checksum in its header, and with each address as
        /// this server listens (AsListening).
        /// </summary>
        byte[] Zip(string folder)
        {
            var output = new MemoryStream();
            using (var zip = new ZipOutputStream(output))
            {
                zip.IsStreamOwner = false;
                foreach (string file in Directory.GetFiles(folder))
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(AsListening(File.ReadAllText(file)));
                    var crc = new Crc32();
                    crc.Update(bytes);
                    var entry = new ZipEntry(Path.GetFileName(file))
                    {
                        CompressionMethod = CompressionMethod.Stored,
                        Size = bytes.Length,
                        CompressedSize = bytes.Length,
                        Crc = crc.Value,
                    };
                    zip.PutNextEntry(entry);
                    zip.Write(bytes, 0, bytes.Length);
                    zip.CloseEntry();
                }
            }
            return output.ToArray();
        }
    }
}
