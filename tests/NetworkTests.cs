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
    /// <summary>
    /// Tests in one xUnit collection run one after another, so the static ALNetwork, PlayerLoop and
    /// MonoBehaviourInstance state is never touched by two of these tests at once.
    /// </summary>
    [Collection("PlayerLoop")]
    public class NetworkTests
    {
        [Fact]
        public void CommandSentByProcessorReachesServerAndItsAnswerReachesTheCommandsHandler()
        {
            PlayerLoop.Reset();
            using (var server = new TestServer())
            {
                // Matches the server's default zip mode: both sides must deflate, or the server's
                // inflater would be fed plain text.
                AppGlobalVariables.ZIP_TRAFFIC = true;
                // The GameObject is made the first time any test gets here; later tests find
                // Instance set and reuse it.
                if (MonoBehaviourInstance.Instance == null)
                    new GameObject("network").AddComponent<MonoBehaviourInstance>();
                // The new instance is not kept; the test goes on with static ALNetwork calls,
                // passing the server's port for both port arguments.
                new ALNetwork(new List<string> { "127.0.0.1" }, server.Port, server.Port, false);
                // TestServer.Dispose removes this same handler, so it does not stay hooked after
                // the test.
                ALNetwork.OnDataAsResponseReceived += NetworkClient.Instance.OnCommandDataReceivedFromServer;

                bool connected = false;
                ALNetwork.Connect(success => connected = success);
                // Connect reports through its callback; frames are pumped until it reports
                // success.
                Frames.RunUntil(() => connected);

                CommandData answer = null;
                // The handler is kept in a local so the same delegate can be removed after the
                // answer; a second lambda would be a different delegate and removing it would
                // leave this one hooked.
                Action<CommandData> onServerReady = data => answer = data;
                NetworkCommandsProcessor.Instance.OnServerReady += onServerReady;
                var request = new CommandData(ServerCommand.ServerReady);
                request.SetString("name", "PILOT");
                NetworkCommandsProcessor.SendToServer(request);
                Frames.RunUntil(() => answer != null);
                NetworkCommandsProcessor.Instance.OnServerReady -= onServerReady;

                // Received is read without the lock: the server added the request before it wrote
                // the answer, and the answer has already arrived, so the first entry is there.
                CommandData received = server.Received[0];
                Assert.Equal(ServerCommand.ServerReady, received.GetServerCommand());
                Assert.Equal("PILOT", received.GetString("name"));
                // The client stamped a messageId on the request; the server copied it into its
                // answer, and equal ids show this answer belongs to this request.
                Assert.Equal(received.GetString("messageId"), answer.GetString("messageId"));
                Assert.True(answer.GetBool("success"));
            }
        }

        // Two answers in one write, the first 1024 bytes long, both reach their handlers: a read that ends with the first leaves
        // the second to the TLS stream, not the socket, and it is read too (NetworkConnection.cs:272-292).
        [Fact]
        public void TwoAnswersInOneWriteBothReachTheirHandlers()
        {
            PlayerLoop.Reset();
            // Plain mode: the server holds the first answer until the second command arrives, then
            // writes both in one write.
            using (var server = new TestServer(false))
            {
                // Matches the server's plain mode so neither side deflates.
                AppGlobalVariables.ZIP_TRAFFIC = false;
                if (MonoBehaviourInstance.Instance == null)
                    new GameObject("network").AddComponent<MonoBehaviourInstance>();
                new ALNetwork(new List<string> { "127.0.0.1" }, server.Port, server.Port, false);
                bool connected = false;
                ALNetwork.Connect(success => connected = success);
                Frames.RunUntil(() => connected);

                int answers = 0;
                // Neither callback can run before both commands are sent, because the server
                // answers nothing until it has the second.
                NetworkCommandsProcessor.SendToServer(new CommandData(ServerCommand.ServerReady), (answer, request) => answers++);
                NetworkCommandsProcessor.SendToServer(new CommandData(ServerCommand.ProfileGetPersonalData), (answer, request) => answers++);
                Frames.RunUntil(() => answers == 2, 5);
            }
        }

        // A server that closes the connection in the TLS handshake: the connect answers that it failed (NetworkConnection.cs:136-152).
        [Fact]
        public void AConnectionClosedInTheHandshakeIsReportedFailed()
        {
            PlayerLoop.Reset();
            // Port 0 lets the system pick a free port, read back from LocalEndpoint below.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The background thread accepts one client and closes it at once, so the client's TLS
            // handshake meets a closed connection. Any exception, such as the one from Stop ending
            // a blocked accept, is swallowed.
            new Thread(() => { try { listener.AcceptTcpClient().Close(); } catch (Exception) { } }) { IsBackground = true }.Start();
            try
            {
                if (MonoBehaviourInstance.Instance == null)
                    new GameObject("network").AddComponent<MonoBehaviourInstance>();
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                new ALNetwork(new List<string> { "127.0.0.1" }, port, port, false);
                // Null means Connect has not reported yet; the wait ends on any report, and the
                // report must be a failure.
                bool? connected = null;
                ALNetwork.Connect(success => connected = success);
                Frames.RunUntil(() => connected != null);
                Assert.False(connected);
            }
            finally
            {
                // Runs even when the assertion fails, so the next test does not inherit a
                // connection or a listening socket.
                ALNetwork.Disconnect();
                listener.Stop();
            }
        }

        // A command whose answer is late is sent again under a new message id, after the pause between sends that the configs set
        // (BaseModel.cs:800), and the answer to that copy ends its waiting: it is not sent once more (NetworkCommands.cs:406-414).
        [Fact]
        public void ACommandAnsweredAfterItIsSentAgainIsNotSentOnceMore()
        {
            PlayerLoop.Reset();
            ServerData.ClosedNetwork();
            try
            {
                // The waiting timeout (0.3) is shorter than the pause between sends (0.4), so the
                // request is already late when the next send is allowed.
                ALNetwork.SetWaitingCommandsTimeout(0.3f);
                ALNetwork.SetMinDelayBetweenCommands(0.4f);
                var request = new CommandData(ServerCommand.ProfileGetPersonalData);
                ALNetwork.Send(request);
                // The first send stamps a messageId on the request itself.
                Frames.RunUntil(() => request.ContainsKey("messageId"));
                string first = request.GetString("messageId");
                // A new messageId whose sent time is at least zero is taken as proof that the copy
                // has gone out.
                Frames.RunUntil(() => request.GetString("messageId") != first && ALNetwork.GetSentTime(request.GetString("messageId")) >= 0);

                ServerData.Answer(ServerCommand.ProfileGetPersonalData, answer => { });
                // The id of the copy being answered is recorded before any further resend could
                // replace it.
                string answered = request.GetString("messageId");
                // One second is longer than a timeout and a pause together (0.3 + 0.4 = 0.7), so a
                // further resend would have had time to change the id.
                float until = Time.time + 1f;
                Frames.RunUntil(() => Time.time > until);
                Assert.Equal(answered, request.GetString("messageId"));
            }
            finally
            {
                ALNetwork.Disconnect();
            }
        }

        /// <summary>
        /// A server on 127.0.0.1 that speaks the client's wire format: TLS, then one deflate stream
        /// each way (or plain text), each message JSON text ended by "\r\n". It answers each command with its cmd and
        /// messageId, success and the server time. Its certificate (for 127.0.0.1) is trusted for the
        /// test's run through Mono's user trust folder.
        /// </summary>
        sealed class TestServer : IDisposable
        {
            // The name Mono's TLS looks the certificate up by: OpenSSL's subject hash.
            const string TrustFileName = "86ce0de1.0";

            /// <summary>
            /// Bound to the loopback address on port 0 so the system picks a free port, which Port
            /// reads back.
            /// </summary>
            readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            /// <summary>
            /// The public part of this certificate goes to the trust file, and the whole of it, key
            /// included, goes to AuthenticateAsServer.
            /// </summary>
            readonly X509Certificate2 _certificate = new X509Certificate2(Convert.FromBase64String(CertificatePfx), "");
            readonly string _trustFile;
            readonly Thread _thread;
            /// <summary>
            /// Written by the server thread under a lock on the list itself.
            /// </summary>
            public readonly List<CommandData> Received = new List<CommandData>();
            /// <summary>
            /// True: each direction is one deflate stream and each answer is written at once.
            /// False: plain text, with answers written in pairs.
            /// </summary>
            readonly bool _zip;

            public TestServer(bool zip = true)
            {
                _zip = zip;
                // The folder is created if missing; CreateDirectory does nothing when it exists.
                string trustFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "new-certs", "Trust");
                Directory.CreateDirectory(trustFolder);
                _trustFile = Path.Combine(trustFolder, TrustFileName);
                // Writes the certificate in PEM form: the base64 of its DER bytes between BEGIN
                // and END lines.
                File.WriteAllText(_trustFile, "-----BEGIN CERTIFICATE-----\n" +
                    Convert.ToBase64String(_certificate.RawData, Base64FormattingOptions.InsertLineBreaks) + "\n-----END CERTIFICATE-----\n");

                // The listener is started before the thread, so Port is valid and the client can
                // connect as soon as the constructor returns.
                _listener.Start();
                // A background thread does not keep the test process alive if Serve is still
                // blocked.
                _thread = new Thread(Serve) { IsBackground = true };
                _thread.Start();
            }

            public int Port
            {
                // With port 0 requested, only LocalEndpoint after Start tells the real port.
                get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
            }

            void Serve()
            {
                try
                {
                    // Serves exactly one client; after it disconnects, Serve returns and no later
                    // connection is accepted.
                    using (var client = _listener.AcceptTcpClient())
                    using (var tls = new SslStream(client.GetStream(), false))
                    {
                        // TLS 1.2 only, no client certificate asked for and no revocation check.
                        tls.AuthenticateAsServer(_certificate, false, SslProtocols.Tls12, false);
                        // One inflater and one deflater live for the whole connection, because
                        // each direction is a single continuous deflate stream whose state carries
                        // from one message to the next.
                        var inflater = new Inflater();
                        var deflater = new Deflater();
                        var buffer = new byte[65536];
                        // Decoded text piles up here across reads until a "\r\n" ends a message.
                        var text = new StringBuilder();
                        // In plain mode, the first answer of a pair waits here for the second.
                        CommandData held = null;
                        int read;
                        // Read returns 0 when the client closes the connection, which ends the
                        // loop.
                        while ((read = tls.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            if (_zip)
                            {
                                inflater.SetInput(buffer, 0, read);
                                var plain = new byte[65536];
                                int length;
                                // Inflates until no more output comes; input that ends partway
                                // through a block stays in the inflater for the next read.
                                while ((length = inflater.Inflate(plain)) > 0)
                                    text.Append(Encoding.UTF8.GetString(plain, 0, length));
                            }
                            else
                                text.Append(Encoding.UTF8.GetString(buffer, 0, read));

                            string all = text.ToString();
                            int end;
                            // Each "\r\n" ends one JSON message; text after the last one is an
                            // unfinished message kept for the next read.
                            while ((end = all.IndexOf("\r\n", StringComparison.Ordinal)) >= 0)
                            {
                                var request = CommandDataConverter.FromJsonStringToCommandData(all.Substring(0, end), "test server");
                                all = all.Substring(end + 2);
                                lock (Received)
                                    Received.Add(request);

                                var answer = new CommandData(request.GetServerCommand());
                                answer.SetString("messageId", request.GetString("messageId"));
                                answer.SetBool("success", true);
                                // The server time is milliseconds since the Unix epoch, in UTC.
                                answer.SetLong("servt", (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds);
                                if (_zip)
                                {
                                    Write(tls, deflater, answer);
                                    continue;
                                }
                                // Plain, two answers go in one write, the first padded to 1024 bytes.
                                if (held == null)
                                {
                                    held = answer;
                                    continue;
                                }
                                // The empty pad is set first so that the measured size already
                                // includes the pad key and its quotes.
                                held.SetString("pad", "");
                                // Adds as many dashes as are left to reach 1024 bytes, each dash
                                // being one UTF-8 byte. For example, if the answer with its empty
                                // pad and "\r\n" is 180 bytes, it gets 844 dashes and comes to
                                // exactly 1024.
                                held.SetString("pad", new string('-', 1024 - Encoding.UTF8.GetByteCount(held.ToJson() + "\r\n")));
                                // Both answers go out in one buffer and one Write, then a Flush.
                                byte[] both = Encoding.UTF8.GetBytes(held.ToJson() + "\r\n" + answer.ToJson() + "\r\n");
                                tls.Write(both, 0, both.Length);
                                tls.Flush();
                                // Cleared so that the next command starts a new pair.
                                held = null;
                            }
                            // Only the unfinished text after the last "\r\n" is kept.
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

            /// <summary>
            /// Compresses one answer as the next piece of the connection's single deflate stream
            /// and writes it with one TLS write.
            /// </summary>
            static void Write(Stream tls, Deflater deflater, CommandData answer)
            {
                deflater.SetInput(Encoding.UTF8.GetBytes(answer.ToJson() + "\r\n"));
                // Flush makes the deflater emit everything needed to inflate the input given so
                // far, without ending the stream, so the client can read this answer before the
                // next one arrives.
                deflater.Flush();
                var output = new MemoryStream();
                var chunk = new byte[65536];
                int length;
                // Deflate returns 0 once all pending output has been taken.
                while ((length = deflater.Deflate(chunk)) > 0)
                    output.Write(chunk, 0, length);
                tls.Write(output.ToArray(), 0, (int)output.Length);
                tls.Flush();
            }

            /// <summary>
            /// Unhooks the answer handler, disconnects the client, then stops the listener, which
            /// ends a blocked accept in Serve through its catch. Last, it deletes the trust file.
            /// </summary>
            public void Dispose()
            {
                ALNetwork.OnDataAsResponseReceived -= NetworkClient.Instance.OnCommandDataReceivedFromServer;
                ALNetwork.Disconnect();
                _listener.Stop();
                File.Delete(_trustFile);
            }

            // A self-signed certificate and key made for this test alone, constrained to 127.0.0.1 (see
            // stubs/GameServer/certificate.cnf): it vouches for no other certificate.
            const string CertificatePfx =
            "MIIJqQIBAzCCCW8GCSqGSIb3DQEHAaCCCWAEgglcMIIJWDCCBA8GCSqGSIb3DQEHBqCCBAAwggP8AgEAMIID9QYJKoZIhvcNAQcB" +
            "MBwGCiqGSIb3DQEMAQMwDgQIY6P7oaeYfAsCAggAgIIDyFnY+D4sbmm9uDX4vvSPhQiQcjZs6UfhpqkzPCFvRUwcAT1vbydmGv7V" +
            "iTQP7n5Bu+ZSGkQVON7mIsLFy5uM1+iyJeRz+zpr0Wj8c6qNFQYUe9WIM87WIxrMJ8C5yW8uvs1ViYV3rlTp6dDCaDBCITK7b7qN" +
            "SNr0ryP5VyiDAWapcQr4039zh3wYBB9RbgTVIZloKeDPc+201toVf94uVcpqFRWgzpvZd3ea81ECkp1EtAoSEU+FAU2ZyYE6hpxD" +
            "C+LKCpPyukj0XEpb8fRiKxogKLtLNSIKNqEAjjFns9sKb/oQlwhkXI8WYDC5rB0Z05MnqP2a1rXZe5bHKRvSi8Kybf3XYezKtMNy" +
            "yNduACbIDYYZlAwp7hGW/TmTaobGGz74w2wOR1WmM/i/DGdTvTviWBTiFH4LkDf5k8iLPPadaYbLxN76QIBjoS1iezziO+2Csr8e" +
            "PCQBD2fKzo+1LXaGYvE84oHFVDKhrqQt6wUs3VeP7B6kt2wY2slYdMWDTBIgSGgByxEEI+EZCf+9rFf2Yd6JSLAz8lNGt1C/O62Z" +
            "rI3t9caqOCDWXYVe1Hu88kOGAT0gmDqpGySEvN7xC7+Rmwh2NGqYnoo6dmsZ/uedC87/yDsMGMXSLvnLWpuhfbX2ZMHcRJsUwb7y" +
            "2m9j5QuBerSf1UNE/E5XfUmxUR6kOK1LGGAXnEk3hfz5zvJYQu8XiukKdo6R3VrtwXlIa2m3lRNuuVOPmmApEVCCHmgsyGxU9Vw7" +
            "B5S3NwPueIisT61qzVkbRNjkY5DvKUbOTuzlPbd6ZrY0Gbnr5xt+gxloIWHinMjDM5HVRYETw6yFAzJoCANeXd9yCIAMr3KSKInn" +
            "yp7+Xa3kvl+nyu2yh7iTNcNvKUqp896gNWhau7jIFt4vomtGnPirW+c1v1GwOlXsJh4FftvVrGS57MybQ6HwDfABt1GBwgp5oQDp" +
            "yy44f2y4EVSoUDLLi56RUUAK3YR5UOrb59Dy3eQK+05xRmBasx7E299g1kItAzq1UCNqL6nW202D1V+OhCtIU8LcOpMnwibj6DUH" +
            "jOGkbN3BvwXYjxEHrN/ukfDo5E17mkWwG3K2EgYqA6ZENbGeDCVXCl8JjtWJ1xs8k71jE/rRJEh/9BT87+Vvl+S9YEIbDEgE5+T0" +
            "0X+4XsMH4w6/8sG2fp8Espit1wjLBTJ1Rnv5q9pg+mF4cndSOCt5az69IlYT93CeTcgk50upzfoPT45MMsKEpMoTKE61RyivCiwK" +
            "t2FfjK/FwHzPT11dv/SP3D5OcZUenec3sHDNMIIFQQYJKoZIhvcNAQcBoIIFMgSCBS4wggUqMIIFJgYLKoZIhvcNAQwKAQKgggTu" +
            "MIIE6jAcBgoqhkiG9w0BDAEDMA4ECCjYWPKP0FmrAgIIAASCBMj8Bn67aqh1w+EZTQaA58uAQs+hKa72beQvNL7wfzBXyMR7zL0s" +
            "+R7hMo31iJvNcNqUxiBBY8BUnBrqx/M6Ov+2JxxeT0rCgIQAbBjWFiuXqm/pAsorXExsdnOH72fnfNPEzh6st66rXlYxTItTUGhT" +
            "w24XJNS7Ca5R/Pz/bq4GEM/WLJFnfHR1pIxNngbyIksFLtFtuMUAJuV+YKqvW8IlikBB5wx6Uz2S0TdhIKMy39XDl9BuOIxFxKTo" +
            "ZiKaT42e2o1CUBVjryC8ivVXTVDX/b99B6u4r2qmlp9E1Mb117nP4tKBPFVd5D1XQQTfTyDNDngH5DP1cdjowoZ5cJbBc7YniLho" +
            "Pq7qEWy5axY/9YmXdngNqrf3f9wbcOrlRZD9GURt/lsCWUfBOqyk1figWF2ESNepP86DnLqkyzcwmgPMAF9pQdbZ9fGpRj6ylOWn" +
            "nem2wl6YS0EShjSgMFTvgNstF+aRoKsW5Mu0yYbE5XT8XwK6uf2OjqGy2ynUQqtTnIC9zIzYpaQhb4dYFSOu7Lsw+kvDUkmmkjzS" +
            "tstLKf01m1A8Yp/v2b+N8wrMLsyayoD1vk25kuDhnkXjJ4j/NbqACuYJkw8lPTm28UiDkMDxlWCrRkmoTzAe28f5+7KMWbd547P3" +
            "xuIxm/AA3kdK/xsllIqkYbjRKtZIM+Xwt6wQP2Ryyn35Dqo98m3vUZXRtJUjRz8MIMCrsCW8p8X+p/wfZGXlvAzkaH5Ay2Pp46dU" +
            "cAPd9MA1fCKeOeFTidDacdtB6a76ojsNOgpcw9z/ntU3EP6fIZqMApPl8HIvO9CwPDhsucC8hHkdYtX6yrZRsGT4KSgFeQGT3D3r" +
            "ZU9h8LsM+wNNhKgR5Ic2+VwyvGYQ/W3eBJRdpNIUGB13rqYfsfIiG1qaoIiKFyPogFPqfqKYY+1q9fHv9nZ9/wfd7ZuaNuoLqcsg" +
            "T3WmmEtoaRZde8gdgG4Rjc+x3hXHBgQm1WRCOI0GM/+KJoKYLZtHgR3qKQhfRxIcpaa5IIvbEUjcIq0lBv1UM3s/HiVm3DbFd4IA" +
            "k3mlVQecP/hZyVzwteVCFMCzQlpKDE9V1Vw52BqsIqmbryKBfWRBxETyTk5hrMhzGl8uX2EUcYTMJ1RPUwlMcMWFjg9kyEzkmfpv" +
            "T46C7fkAoh3sxv2QUNFvD+DwX04fy/usplo/GaDKREA/rkhMoHcg4u4uW/zCixGvQil/dw+mI90c24v5MtNUTJqBEKsZazssJs0g" +
            "lQqLkIePc5wNFJUSlkrS1OdSDqGoP7nD1ak0fi7Jh0S3zjfw/Gdm6JqCaTPlqJEwSJtxdavH9Pk9jlZNdW0bQo6WJ/a2Khp9Y8xG" +
            "aqKj7ipUBB0UveJQ+q/JA0gkgDhJfEjlFjFyG7lK6jLaR6VoRwGhEmt9PodLmrHycczKX2jMstdiDWOfEKFpAzG2Dd2kd7JH5g+h" +
            "R8xkHo5QC7jn3Kl25v+vKdlHmnp7ArM1B5/WGEhstTbnobrYqlzuOpU8f2qWzHJ+NCsCof4+wgl1m+K7bC34bipiTAPGKR5HwS7s" +
            "1Uw/E79957q8vqkH0z1lHe9yfxIOCbg362K6iJk5ZoDKK9P9yo0JAWqixqiB3k2rxyyMpNeQzqNgYmjxeuIxJTAjBgkqhkiG9w0B" +
            "CRUxFgQUbq70QrpncrkPerH3cpeeKxiiPB8wMTAhMAkGBSsOAwIaBQAEFJvVqZR+rEKNTHt+AUlsF7hLcJRdBAhI1xAWqLltAwIC" +
            "CAA=";
        }
    }
}
