// Stands in for the game's config web server: the master config, the configs and the content bundles, over HTTP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;
using LitJson;

namespace GameServer
{
    /// <summary>
    /// Answers GET requests with the files of the data folder's config and bundles folders at the same
    /// path (the query is ignored): config/master/configMaster.json, config/common/configVersion.json,
    /// bundles/checksums.txt, ... A path "X.zip" with no such file but a folder "X" gets a zip archive
    /// of that folder's files, as the client downloads its configs (config/common/common.zip,
    /// config/ui/EN.zip).
    /// In the master config, each version's game server ("port") and config server ("config") are
    /// given as this server listens, and so is every address under the config server's (the bundles).
    /// </summary>
    public sealed class HttpFiles
    {
        const string MasterConfigPath = "config/master/configMaster.json";

        readonly string _root;
        int _tlsPort;
        string _configServerUrl;

        public HttpFiles(string root)
        {
            _root = Path.GetFullPath(root);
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
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    string requestLine = reader.ReadLine();
                    string header;
                    while (!string.IsNullOrEmpty(header = reader.ReadLine()))
                    {
                        // The headers are of no use here.
                    }

                    string[] parts = (requestLine ?? string.Empty).Split(' ');
                    byte[] body = parts.Length >= 2 && parts[0] == "GET" ? GetFile(parts[1]) : null;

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
            // Only the configs and bundles are served: the certificate's key and the player store are not.
            if (!path.StartsWith("config/", StringComparison.Ordinal) && !path.StartsWith("bundles/", StringComparison.Ordinal)
                || path.Contains("..") || path.Contains("\\"))
                return null;

            if (path == MasterConfigPath)
                return Encoding.UTF8.GetBytes(GetMasterConfig());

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
            var dataConfigServers = new List<string>();
            foreach (string version in masterConfig.Keys)
            {
                JsonData section = masterConfig[version];
                if (section.IsObject && section.ContainsKey("port"))
                {
                    dataConfigServers.Add((string)section["config"]);
                    section["port"] = _tlsPort;
                }
            }
            // Each version's config server, and every address under it, as this server listens.
            string json = masterConfig.ToJson();
            foreach (string dataConfigServer in dataConfigServers)
                json = json.Replace(dataConfigServer, _configServerUrl);
            return json;
        }

        /// <summary>
        /// The folder's files, stored uncompressed, each with its size and checksum in its header.
        /// </summary>
        static byte[] Zip(string folder)
        {
            var output = new MemoryStream();
            using (var zip = new ZipOutputStream(output))
            {
                zip.IsStreamOwner = false;
                foreach (string file in Directory.GetFiles(folder))
                {
                    byte[] bytes = File.ReadAllBytes(file);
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
