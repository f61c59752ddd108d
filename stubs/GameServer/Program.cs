// Stands in for the game's server, which can't be had here: a program on 127.0.0.1 that serves the
// master config and the configs over HTTP and answers the client's commands over TLS.
//
//   mono GameServer.exe [--data FOLDER] [--tls-port N] [--http-port N]
//
// Without ports it listens where its master config (data/config/master/configMaster.json) sends
// the client: the "port" and the port of the "config" address. Enter stops it, and so do SIGTERM
// (kill) and SIGINT (with no input, as in the background, it runs until then).
using System;
using System.Threading;
using Mono.Unix;
using Mono.Unix.Native;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string dataFolder = Server.DefaultDataFolder;
            int tlsPort = -1;
            int httpPort = -1;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--data": dataFolder = args[i + 1]; break;
                    case "--tls-port": tlsPort = int.Parse(args[i + 1]); break;
                    case "--http-port": httpPort = int.Parse(args[i + 1]); break;
                    default:
                        Console.Error.WriteLine("usage: GameServer.exe [--data FOLDER] [--tls-port N] [--http-port N]");
                        return 1;
                }
            }

            using (var server = new Server(dataFolder, tlsPort, httpPort))
            {
                server.Start();
                StopOnSignal(server);
                Console.WriteLine("Game server: commands over TLS on 127.0.0.1:" + server.TlsPort +
                    ", master config at " + server.MasterConfigUrl);

                if (Console.In.ReadLine() == null)
                    Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }

        /// <summary>
        /// Mono runs no managed code when SIGTERM or SIGINT ends a program (not even ProcessExit):
        /// Mono.Posix's UnixSignal catches them, so the server stops as on Enter and its
        /// certificate leaves the trust folder.
        /// </summary>
        static void StopOnSignal(Server server)
        {
            var signals = new[] { new UnixSignal(Signum.SIGTERM), new UnixSignal(Signum.SIGINT) };
            new Thread(() =>
            {
                UnixSignal.WaitAny(signals);
                server.Dispose();
                Environment.Exit(0);
            }) { IsBackground = true }.Start();
        }
    }
}
