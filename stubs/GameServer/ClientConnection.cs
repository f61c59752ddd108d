// Stands in for the game's server: one client's game connection.
using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using ICSharpCode.SharpZipLib.Zip.Compression;
using LitJson;

namespace GameServer
{
    /// <summary>
    /// The client's wire format: TLS over TCP; inside it each message is one JSON object followed
    /// by "\r\n". A client that compresses its traffic sends one zlib stream, flushed after each
    /// message (it starts with the zlib header byte 0x78, where plain JSON starts with '{'); the
    /// answers then go back the same way.
    /// </summary>
    public sealed class ClientConnection
    {
        const byte ZlibHeaderByte = 0x78;

        readonly TcpClient _client;
        readonly X509Certificate2 _certificate;
        readonly Commands _commands;
        readonly Session _session = new Session();
        readonly object _writeLock = new object();
        SslStream _tls;
        bool? _zipped;
        Inflater _inflater;
        Deflater _deflater;

        public ClientConnection(TcpClient client, X509Certificate2 certificate, Commands commands)
        {
            _client = client;
            _certificate = certificate;
            _commands = commands;
            _session.Push = Push;
        }

        public void Run()
        {
            try
            {
                _tls = new SslStream(_client.GetStream(), false);
                _tls.AuthenticateAsServer(_certificate, false, SslProtocols.Tls12, false);

                var buffer = new byte[65536];
                var plain = new byte[65536];
                var decoder = Encoding.UTF8.GetDecoder();
                var chars = new char[Encoding.UTF8.GetMaxCharCount(plain.Length)];
                var text = new StringBuilder();
                int read;
                while ((read = _tls.Read(buffer, 0, buffer.Length)) > 0)
                {
                    if (_zipped == null)
                    {
                        _zipped = buffer[0] == ZlibHeaderByte;
                        if (_zipped.Value)
                        {
                            _inflater = new Inflater();
                            _deflater = new Deflater();
                        }
                    }

                    if (_zipped.Value)
                    {
                        _inflater.SetInput(buffer, 0, read);
                        int length;
                        while ((length = _inflater.Inflate(plain)) > 0)
                            text.Append(chars, 0, decoder.GetChars(plain, 0, length, chars, 0));
                    }
                    else
                    {
                        text.Append(chars, 0, decoder.GetChars(buffer, 0, read, chars, 0));
                    }

                    string all = text.ToString();
                    int end;
                    while ((end = all.IndexOf("\r\n", StringComparison.Ordinal)) >= 0)
                    {
                        string message = all.Substring(0, end);
                        all = all.Substring(end + 2);
                        if (message.Trim().Length > 0)
                            Answer(message);
                    }
                    text.Length = 0;
                    text.Append(all);
                }
            }
            catch (Exception e)
            {
                if (!(e is IOException) && !(e is ObjectDisposedException))
                    Console.Error.WriteLine("Game server: connection ended: " + e.Message);
            }
            finally
            {
                Close();
            }
        }

        void Answer(string message)
        {
            JsonData request;
            try
            {
                request = JsonMapper.ToObject(message);
            }
            catch (JsonException)
            {
                Console.Error.WriteLine("Game server: not a JSON object: " + message);
                return;
            }

            Write(_commands.Answer(request, _session));
        }

        // A message for this connection from another one's command: a connection that has ended
        // takes nothing.
        void Push(JsonData message)
        {
            try
            {
                Write(message);
            }
            catch (Exception)
            {
                Close();
            }
        }

        void Write(JsonData answer)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(answer.ToJson() + "\r\n");
            lock (_writeLock)
            {
                if (_zipped == true)
                {
                    _deflater.SetInput(bytes);
                    _deflater.Flush();
                    var output = new MemoryStream();
                    var chunk = new byte[65536];
                    int length;
                    while ((length = _deflater.Deflate(chunk)) > 0)
                        output.Write(chunk, 0, length);
                    bytes = output.ToArray();
                }
                _tls.Write(bytes, 0, bytes.Length);
                _tls.Flush();
            }
        }

        public void Close()
        {
            _commands.Leave(_session);
            try
            {
                if (_tls != null)
                    _tls.Close();
                _client.Close();
            }
            catch (Exception)
            {
                // Already closed.
            }
        }
    }
}
