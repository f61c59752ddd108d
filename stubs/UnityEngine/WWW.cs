// Stands in for the Unity engine's WWW and WWWForm: a plain stand-in, not the engine.
// Does real HTTP through System.Net on a background thread; isDone turns true when it ends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        readonly string address;
        volatile bool finished;
        volatile float fraction;
        byte[] data;
        string failure;
        Dictionary<string, string> headers = new Dictionary<string, string>();
        Texture2D picture;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            address = url;
            var t = new Thread(() => Fetch(postData, headers));
            t.IsBackground = true;
            t.Start();
        }

        void Fetch(byte[] postData, Dictionary<string, string> sendHeaders)
        {
            try
            {
                if (address.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    data = File.ReadAllBytes(new Uri(address).LocalPath);
                    return;
                }
                var request = (HttpWebRequest)WebRequest.Create(address);
                if (sendHeaders != null)
                    foreach (var h in sendHeaders)
                    {
                        if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) request.ContentType = h.Value;
                        else if (string.Equals(h.Key, "User-Agent", StringComparison.OrdinalIgnoreCase)) request.UserAgent = h.Value;
                        else request.Headers[h.Key] = h.Value;
                    }
                if (postData != null)
                {
                    request.Method = "POST";
                    if (request.ContentType == null) request.ContentType = "application/x-www-form-urlencoded";
                    request.ContentLength = postData.Length;
                    using (var s = request.GetRequestStream()) s.Write(postData, 0, postData.Length);
                }
                HttpWebResponse response;
                try
                {
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException e)
                {
                    response = e.Response as HttpWebResponse;
                    if (response == null) throw;
                    failure = (int)response.StatusCode + " " + response.StatusDescription;
                }
                using (response)
                {
                    var got = new Dictionary<string, string>();
                    got["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.StatusDescription;
                    foreach (string k in response.Headers.AllKeys) got[k.ToUpperInvariant()] = response.Headers[k];
                    headers = got;
                    long total = response.ContentLength;
                    using (var s = response.GetResponseStream())
                    using (var m = new MemoryStream())
                    {
                        var buffer = new byte[16384];
                        int n;
                        while ((n = s.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            m.Write(buffer, 0, n);
                            if (total > 0) fraction = (float)m.Length / total;
                        }
                        data = m.ToArray();
                    }
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
            finally
            {
                if (data == null) data = new byte[0];
                fraction = 1f;
                finished = true;
            }
        }

        public ThreadPriority threadPriority { get; set; }

        public string url
        {
            get { return address; }
        }

        public bool isDone
        {
            get { return finished; }
        }

        public float progress
        {
            get { return fraction; }
        }

        // Null while running or after a good answer.
        public string error
        {
            get { return finished ? failure : null; }
        }

        public byte[] bytes
        {
            get { return finished ? data : new byte[0]; }
        }

        public string text
        {
            get { return finished ? Encoding.UTF8.GetString(data) : ""; }
        }

        public Dictionary<string, string> responseHeaders
        {
            get { return headers; }
        }

        public Texture2D texture
        {
            get
            {
                // Makes one texture on the first read and returns it on every later read, unlike
                // Unity, where each read of texture makes a new Texture2D.
                if (picture == null)
                {
                    picture = new Texture2D(2, 2);
                    picture.LoadImage(bytes);
                }
                return picture;
            }
        }

        public Texture2D textureNonReadable
        {
            // Gives the same readable texture as texture, unlike Unity, which makes a texture that
            // is not readable.
            get { return texture; }
        }

        public AssetBundle assetBundle
        {
            // Always an empty AssetBundle whatever was downloaded, unlike Unity, which loads the
            // bundle from the downloaded data.
            get { return new AssetBundle(); }
        }

        public static string EscapeURL(string s)
        {
            return Uri.EscapeDataString(s);
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            // Ignores the version and makes a plain download with no cache, unlike Unity, which
            // keeps and reuses a cached copy by version.
            return new WWW(url);
        }

        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
        {
            // Ignores the version and crc as well, so nothing is cached or checked.
            return new WWW(url);
        }

        /// <summary>
        /// Does nothing, so the download thread runs on; in Unity, Dispose stops the download and
        /// frees its resources.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, byte[]>> fields = new List<KeyValuePair<string, byte[]>>();
        readonly List<string[]> files = new List<string[]>();
        readonly List<byte[]> fileData = new List<byte[]>();
        readonly string boundary = "----form" + Guid.NewGuid().ToString("N");

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, byte[]>(fieldName, Encoding.UTF8.GetBytes(value ?? "")));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        public void AddBinaryData(string fieldName, byte[] contents)
        {
            AddBinaryData(fieldName, contents, fieldName + ".dat", "application/octet-stream");
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName)
        {
            AddBinaryData(fieldName, contents, fileName, "application/octet-stream");
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            files.Add(new[] { fieldName, fileName, mimeType });
            fileData.Add(contents ?? new byte[0]);
        }

        public Dictionary<string, string> headers
        {
            get
            {
                var h = new Dictionary<string, string>();
                h["Content-Type"] = files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=" + boundary;
                return h;
            }
        }

        public byte[] data
        {
            get
            {
                if (files.Count == 0)
                {
                    var sb = new StringBuilder();
                    foreach (var f in fields)
                    {
                        if (sb.Length > 0) sb.Append('&');
                        sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(Encoding.UTF8.GetString(f.Value)));
                    }
                    return Encoding.UTF8.GetBytes(sb.ToString());
                }
                var m = new MemoryStream();
                foreach (var f in fields)
                {
                    Write(m, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n");
                    m.Write(f.Value, 0, f.Value.Length);
                    Write(m, "\r\n");
                }
                for (int i = 0; i < files.Count; i++)
                {
                    Write(m, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + files[i][0] + "\"; filename=\"" + files[i][1]
                        + "\"\r\nContent-Type: " + files[i][2] + "\r\n\r\n");
                    m.Write(fileData[i], 0, fileData[i].Length);
                    Write(m, "\r\n");
                }
                Write(m, "--" + boundary + "--\r\n");
                return m.ToArray();
            }
        }

        static void Write(Stream s, string text)
        {
            var b = Encoding.UTF8.GetBytes(text);
            s.Write(b, 0, b.Length);
        }
    }
}
