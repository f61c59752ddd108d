using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Client;
using Assets.Scripts.Utilities;
using Astrolords.Datatypes;
using ICSharpCode.SharpZipLib.Zip.Compression;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    [Collection("PlayerLoop")]
    public class NetworkTests
    {
        [Fact]
        public void CommandSentByProcessorReachesServerAndItsAnswerReachesTheCommandsHandler()
        {
            PlayerLoop.Reset();
            using (var server = new TestServer())
            {
                AppGlobalVariables.ZIP_TRAFFIC = true;
                if (MonoBehaviourInstance.Instance == null)
                    new GameObject("network").AddComponent<MonoBehaviourInstance>();
                new ALNetwork(new List<string> { "127.0.0.1" }, server.Port, server.Port, false);
                ALNetwork.OnDataAsResponseReceived += NetworkClient.Instance.OnCommandDataReceivedFromServer;

                bool connected = false;
                ALNetwork.Connect(success => connected = success);
                Frames.RunUntil(() => connected);

                CommandData answer = null;
                Action<CommandData> onServerReady = data => answer = data;
                NetworkCommandsProcessor.Instance.OnServerReady += onServerReady;
                var request = new CommandData(ServerCommand.ServerReady);
                request.SetString("name", "PILOT");
                NetworkCommandsProcessor.SendToServer(request);
                Frames.RunUntil(() => answer != null);
                NetworkCommandsProcessor.Instance.OnServerReady -= onServerReady;

                CommandData received = server.Received[0];
                Assert.Equal(ServerCommand.ServerReady, received.GetServerCommand());
                Assert.Equal("PILOT", received.GetString("name"));
                Assert.Equal(received.GetString("messageId"), answer.GetString("messageId"));
                Assert.True(answer.GetBool("success"));
            }
        }

        /// <summary>
        /// A server on 127.0.0.1 that speaks the client's wire format: TLS, then one deflate stream
        /// each way, each message JSON text ended by "\r\n". It answers each command with its cmd and
        /// messageId, success and the server time. Its certificate (for 127.0.0.1) is trusted for the
        /// test's run through Mono's user trust folder.
        /// </summary>
        sealed class TestServer : IDisposable
        {
            // The name Mono's TLS looks the certificate up by: OpenSSL's subject hash.
            const string TrustFileName = "88d0bdcb.0";

            readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            readonly X509Certificate2 _certificate = new X509Certificate2(Convert.FromBase64String(CertificatePfx), "");
            readonly string _trustFile;
            readonly Thread _thread;
            public readonly List<CommandData> Received = new List<CommandData>();

            public TestServer()
            {
                string trustFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "new-certs", "Trust");
                Directory.CreateDirectory(trustFolder);
                _trustFile = Path.Combine(trustFolder, TrustFileName);
                File.WriteAllText(_trustFile, "-----BEGIN CERTIFICATE-----\n" +
                    Convert.ToBase64String(_certificate.RawData, Base64FormattingOptions.InsertLineBreaks) + "\n-----END CERTIFICATE-----\n");

                _listener.Start();
                _thread = new Thread(Serve) { IsBackground = true };
                _thread.Start();
            }

            public int Port
            {
                get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
            }

            void Serve()
            {
                try
                {
                    using (var client = _listener.AcceptTcpClient())
                    using (var tls = new SslStream(client.GetStream(), false))
                    {
                        tls.AuthenticateAsServer(_certificate, false, SslProtocols.Tls12, false);
                        var inflater = new Inflater();
                        var deflater = new Deflater();
                        var buffer = new byte[65536];
                        var text = new StringBuilder();
                        int read;
                        while ((read = tls.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            inflater.SetInput(buffer, 0, read);
                            var plain = new byte[65536];
                            int length;
                            while ((length = inflater.Inflate(plain)) > 0)
                                text.Append(Encoding.UTF8.GetString(plain, 0, length));

                            string all = text.ToString();
                            int end;
                            while ((end = all.IndexOf("\r\n", StringComparison.Ordinal)) >= 0)
                            {
                                var request = CommandDataConverter.FromJsonStringToCommandData(all.Substring(0, end), "test server");
                                all = all.Substring(end + 2);
                                lock (Received)
                                    Received.Add(request);

                                var answer = new CommandData(request.GetServerCommand());
                                answer.SetString("messageId", request.GetString("messageId"));
                                answer.SetBool("success", true);
                                answer.SetLong("servt", (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds);
                                Write(tls, deflater, answer);
                            }
                            text.Length = 0;
                            text.Append(all);
                        }
                    }
                }
                catch (Exception)
                {
                    // The client closed the connection or the test ended.
                }
            }

            static void Write(Stream tls, Deflater deflater, CommandData answer)
            {
                deflater.SetInput(Encoding.UTF8.GetBytes(answer.ToJson() + "\r\n"));
                deflater.Flush();
                var output = new MemoryStream();
                var chunk = new byte[65536];
                int length;
                while ((length = deflater.Deflate(chunk)) > 0)
                    output.Write(chunk, 0, length);
                tls.Write(output.ToArray(), 0, (int)output.Length);
                tls.Flush();
            }

            public void Dispose()
            {
                ALNetwork.OnDataAsResponseReceived -= NetworkClient.Instance.OnCommandDataReceivedFromServer;
                ALNetwork.Disconnect();
                _listener.Stop();
                File.Delete(_trustFile);
            }

            // A self-signed certificate and key for 127.0.0.1 made for this test alone.
            const string CertificatePfx =
            "MIIJYQIBAzCCCScGCSqGSIb3DQEHAaCCCRgEggkUMIIJEDCCA8cGCSqGSIb3DQEHBqCCA7gwggO0AgEAMIIDrQYJKoZIhvcNAQcB" +
            "MBwGCiqGSIb3DQEMAQMwDgQIWxOOZrFpsGgCAggAgIIDgEEFqOtraTPkxPaUB+fzJx2vdpQEWBrLE6oxIVr19py/oqa87GX7BtQA" +
            "7DThqUzNFum6UXpKMU4BdM1NOv4U3zqaVNuE1Xt+PEe8jsJQVkgYEFBaRVrSQWHvszGmeVP8zoGknL7rgrdWcoi1N3r2N/kQPKOU" +
            "nhzI0WDjjR5c0riKMKbOuBO6CykiGY1MoW6LzicxhZ2j25cMnv0VCECeaZaOMlr/Qcr4lb1+XEFlRY0Xacbt+1KoDOzm5shqCRu3" +
            "1f/r8o6lhdGROFQbPZawGs5ggHuMbY5dY9qb+B3I6s77Y38DIuQKz1MFohDZ9iLG6PCu/CVwy4JWfYfq8NTTINBfrEaNoeekn41A" +
            "iaMhDxck0oua/7oJKaFYo620ol7+aVi07OLLjWxbD8mBYQG7hF6isOslxfFwEqGm1L7Wx8N9Hnm6w1lF+AQ8J81b8RUCXV6GUrEm" +
            "YppXuoRrUNhPkGSk1wXGEDgIeNuFpqixsVsJ+VePUn08h2/nc9p1asSQgt2waNmRb2XbDFZxI/33hAL16Rc46dPv+zaoSrAVSB/C" +
            "cuDS4IfrM38StL5CYsQa+OmwVn0rfmeOwwnVGUBXxyThWaMALctMCFaIe3tUkSHGEbfMd55OQXPc77DqX3UhcegMQsG8OxP9EWqj" +
            "y+zCCmilaBg67qlP1okfxOs7oGQ4cl7p5Qw7hNZMHvYAE2LIfJpaVEjxvY0dP1f01XrkXER+U4m5+apkpg5mtkPZKlCo5bzo+CnW" +
            "kBxBLv6BzZ/JR3A9xxtxT8YV5SRHkY0SGyxhjGmj2VRRN6Zdisa1koGS43yFTJ14jywUVst0julAoy/kHPTuUQbNN0EQHRxLHkce" +
            "9Ch2JDZUQN9ogvUSow3qXh/cRvNcAvovfzU0Np02seo+tQU3G3TY1uRswN3ZdjM+G2++6No1wykhSrwogUgv5elvbDJI1KTdk1h7" +
            "aG88e4Dz3H9a7k+fE+hS5N6AlISXoITkG53WXG+/JH+ZeMs4Wwcskzr/oGuCum6RyiCFkivzrosO+7aAvTFuBEe5mXdLSh2yoUN9" +
            "4PTnKTF79F0MGN4MnNZnC7XiMHRxmt+IWqUixo8ZfxET/4aSwLGnRLVdYH5dRUokHXvtBVotmtdgOjKf6OM9XwvW/EfCE5mH6XXa" +
            "ePHIAeMbgqDJDkfojJIbVM/ymavhDIIYFQvzdGJIMIIFQQYJKoZIhvcNAQcBoIIFMgSCBS4wggUqMIIFJgYLKoZIhvcNAQwKAQKg" +
            "ggTuMIIE6jAcBgoqhkiG9w0BDAEDMA4ECJwCRUafLkL/AgIIAASCBMhauShx/6kOsQ1C4VdcCftB586FPxiYERq52YoFJIB2OJ3b" +
            "B/Te4VxseE1Z6Oo4n6unv/DlYsGMDCHbLJ2e/t9GF8ekvWAdmUE/xL+elZiBm2IEB2STkPETtYHjxJEerzfjlUnnua+eLIMrfzS4" +
            "UdppwGeUOT3Hl3EldtuQtkQhkG3jQ7K4mLhbgnbKRPSrlPEVxNHmFfiIFUBTMz5+8tO+lhzK5OZUPanepgrN2LP+lO6zqXIH7M3k" +
            "PZi9xs1l0S1KAK3OfHALk6tipxNRTTFf3SC4f39sjdoiLafIq/3G2ula+VpzufQjQJ/raMySzkMmV/zODD6MdyiBXkQYxDZj2MkW" +
            "IRefk5N3H48tCIgkzubYsdamJIEzGc+Up0q/V8Uo28biWGz166l5o6PiOe+QbFX+L4G+TjUd3En1ULvtqSB4wQF6ICABjFCIB8vJ" +
            "awk+Y2wc2QSFomTUQp5hSJq6KFUrLwyIFheLjqC2SSUAelQC8wH6jZnfnLy/J2gSRLqU6/OIsik//qI3OzGyQC8tN/dtZS8mGGWq" +
            "PtzrV+kpjKnLVVF/0V+V5w0ddFBVHhzItWBHMGRQ60tBTrZXODyghnaZbpbKHeXu5kRB6VOYbM6LDOKwyAtvcYgun0aGFAo4WiWZ" +
            "GijBew0syzAP5k0d0v5TQXsZWA1p/QJKorE65fn0IQov2RozZNH0PfxjbB+caTyjZ2LDhCyxXCOXuAHdz/rk0rReVe3/qfpVUbsB" +
            "I7+xBRdzAnh/tXQTZNqsoCDw5Oe2dmbUjN/MPVkcCVRnHu0MkCIaiDzW6kCdqHt7oA8gsKhDM5WQeX7/fzw5hGg24S3HMoyzUS7w" +
            "5Ueq4fyEY/+Il8kQX5U19X/529DCOwT+qsdBAcs6M9oayX0oeafkFe2JROM6Iy/eXBaUrIj+Qe+ZpJIeKewu+oeH/buQ+Mm+4bBd" +
            "N4xPLqYO1PaWfWyNYopQ8TYVkZD1QjKcGjZk/Ocxd74FNZ0tM+svc31rZccspR3dNlJP08qss03sJW8NAnScV/mwTi09VKHQIC94" +
            "hEliDiGTJDMJz7VYfgHJGF0Rz5FtUpPA4GixczajsmF+uWoJWDJ5TqSOXYFBbyIFlsvEgOakBZ8HUORS3cE573FUYq6Oj2MnNGxM" +
            "tJJ4zXZPGVuZoTuW3fA0JZTvuZhjQKYodwTYY8mGG8fLowXutViuinkorOgynPomVon9kkODQHSC/8A/RMo7nlR0+4fkA4BrDkqw" +
            "41cSHTbYmE4+0QMbIUHptXOY6l4NvD5B7ayTcUuHgDecl3LnoMrhuISc6YYAHTQpq0BxrRDJImvxUPpVrYuVhqJM++pYD6cWplol" +
            "Ex15Ek+LAQoiiS8CFRjGqbRJTR25P1xDdST3WNEkeiWtw5TrtmyceAB1I6MNncTy822sFhQDYoG8MCX6B8sgIWgf9BmADs8N827p" +
            "W++eX71OUUdIfAQ5SFCrD3LePDrhY/DY77U9hfZiSGraOXgOK7CdXUVybZpGI8C1Zdt+uk/o2fnZAT2m+J6NrePpluxfaawkpDgv" +
            "1Kq3+ccwUmv5Mh9uix3HvXz8Qlv2s7x/4wW623+m3+Sq/syBucT+vkuqhPybdHJrIlEcqdu1H8a+x9/132fD4/4xJTAjBgkqhkiG" +
            "9w0BCRUxFgQUTeQXUTuVrp4BL5G1Zeuvus3fttwwMTAhMAkGBSsOAwIaBQAEFF7s+c0b6lqWfosl+04lZvh0/rVKBAieOg4X1s8U" +
            "dAICCAA=";
        }
    }
}
