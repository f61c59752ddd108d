// Stands in for the game's server: its listeners on 127.0.0.1 and the data it keeps.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using LitJson;

namespace GameServer
{
    /// <summary>
    /// Listens on 127.0.0.1 for the client's game connection (TLS, see ClientConnection) and for
    /// its HTTP requests (the master config, the configs and the avatars, see HttpFiles). The data folder holds
    /// the certificate, the player store and the files served.
    /// Mono trusts the self-signed certificate through the user's trust folder: while the server
    /// runs, the certificate is written there under OpenSSL's subject hash of its name (the name
    /// is kept in server.json beside it).
    /// </summary>
    public sealed class Server : IDisposable
    {
        readonly string _dataFolder;
        readonly int _wantedTlsPort;
        readonly int _wantedHttpPort;
        readonly X509Certificate2 _certificate;
        readonly string _trustFile;
        bool _trustFileWritten;
        readonly List<Thread> _threads = new List<Thread>();
        readonly List<ClientConnection> _connections = new List<ClientConnection>();
        TcpListener _tlsListener;
        TcpListener _httpListener;
        HttpFiles _files;
        volatile bool _stopped;

        public readonly PlayerStore Players;
        public readonly Commands Commands;

        public static string DefaultDataFolder
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GameServerData"); }
        }

        /// <summary>
        /// A port below 0 means the one the master config names; 0 means any free port.
        /// </summary>
        public Server(string dataFolder, int tlsPort = -1, int httpPort = -1)
        {
            _dataFolder = dataFolder;
            _wantedTlsPort = tlsPort;
            _wantedHttpPort = httpPort;

            JsonData settings = JsonMapper.ToObject(File.ReadAllText(Path.Combine(dataFolder, "server.json")));
            _certificate = new X509Certificate2(File.ReadAllBytes(Path.Combine(dataFolder, (string)settings["certificate"])), "");
            string trustFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "new-certs", "Trust");
            _trustFile = Path.Combine(trustFolder, (string)settings["trustFileName"]);

            Players = new PlayerStore(Path.Combine(dataFolder, "players.json"), Path.Combine(dataFolder, "newPlayer.json"));
            Commands = new Commands(Players, Path.Combine(dataFolder, "config", "common", "common"));
        }

        public int TlsPort { get; private set; }
        public int HttpPort { get; private set; }

        public string MasterConfigUrl
        {
            get { return ConfigServerUrl + "/config/master/configMaster.json"; }
        }

        public string ConfigServerUrl
        {
            get { return "http://127.0.0.1:" + HttpPort; }
        }

        public void Start()
        {
            _files = new HttpFiles(_dataFolder, Players);
            int masterTlsPort, masterHttpPort;
            _files.ReadMasterConfigPorts(out masterTlsPort, out masterHttpPort);

            // Another server of this data may have written it already: then it is left to that one.
            Directory.CreateDirectory(Path.GetDirectoryName(_trustFile));
            _trustFileWritten = !File.Exists(_trustFile);
            if (_trustFileWritten)
            {
                File.WriteAllText(_trustFile, "-----BEGIN CERTIFICATE-----\n" +
                    Convert.ToBase64String(_certificate.RawData, Base64FormattingOptions.InsertLineBreaks) +
                    "\n-----END CERTIFICATE-----\n");
            }

            _tlsListener = new TcpListener(IPAddress.Loopback, _wantedTlsPort >= 0 ? _wantedTlsPort : masterTlsPort);
            _tlsListener.Start();
            TlsPort = ((IPEndPoint)_tlsListener.LocalEndpoint).Port;

            _httpListener = new TcpListener(IPAddress.Loopback, _wantedHttpPort >= 0 ? _wantedHttpPort : masterHttpPort);
            _httpListener.Start();
            HttpPort = ((IPEndPoint)_httpListener.LocalEndpoint).Port;
            _files.SetAddresses(TlsPort, ConfigServerUrl);

            StartThread(AcceptGameConnections);
            StartThread(AcceptHttpRequests);
        }

        void StartThread(ThreadStart run)
        {
            var thread = new Thread(run) { IsBackground = true };
            _threads.Add(thread);
            thread.Start();
        }

        void AcceptGameConnections()
        {
            while (!_stopped)
            {
                TcpClient client;
                try
                {
                    client = _tlsListener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }

                var connection = new ClientConnection(client, _certificate, Commands);
                lock (_connections)
                    _connections.Add(connection);
                new Thread(() =>
                {
                    connection.Run();
                    lock (_connections)
                        _connections.Remove(connection);
                }) { IsBackground = true }.Start();
            }
        }

        void AcceptHttpRequests()
        {
            while (!_stopped)
            {
                TcpClient client;
                try
                {
                    client = _httpListener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                new Thread(() => _files.Serve(client)) { IsBackground = true }.Start();
            }
        }

        public void Dispose()
        {
            _stopped = true;
            if (_tlsListener != null)
                _tlsListener.Stop();
            if (_httpListener != null)
                _httpListener.Stop();
            lock (_connections)
            {
                foreach (var connection in _connections)
                    connection.Close();
            }
            if (_trustFileWritten)
                File.Delete(_trustFile);
        }
    }
}
