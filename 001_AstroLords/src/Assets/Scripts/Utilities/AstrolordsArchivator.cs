using System;
using System.IO;
using System.Text;
using Astrolords.Datatypes;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace Assets.Scripts.Utilities
{
    /// <summary>
    /// Compression for the network and for packed payloads.
    /// Outgoing traffic is one zlib (deflate) stream per connection: InitDeflater starts it on
    /// connect, and ZipBytes deflates one message and flushes it (a sync flush), so the server can
    /// inflate each message as soon as it arrives while the dictionary carries over between them.
    /// Packed payloads are Base64 text of gzip (or zlib) compressed UTF-8 JSON.
    /// </summary>
    public static class AstrolordsArchivator
    {
        /// <summary>
        /// Only the first Length bytes of ArrayByte are valid.
        /// </summary>
        public struct ZipInfo
        {
            public byte[] ArrayByte;
            public int Length;
        }

        static readonly object Lock = new object();
        static Deflater _deflater;
        static byte[] _zipBuffer = new byte[1024];

        public static void InitDeflater()
        {
            lock (Lock)
            {
                _deflater = new Deflater();
            }
        }

        /// <summary>
        /// The returned array is reused by the next call: its bytes are to be written before then.
        /// </summary>
        public static ZipInfo ZipBytes(byte[] data)
        {
            lock (Lock)
            {
                if (_deflater == null)
                    _deflater = new Deflater();

                _deflater.SetInput(data, 0, data.Length);
                _deflater.Flush();

                int length = 0;
                while (true)
                {
                    if (length == _zipBuffer.Length)
                    {
                        var bigger = new byte[_zipBuffer.Length * 2];
                        Buffer.BlockCopy(_zipBuffer, 0, bigger, 0, length);
                        _zipBuffer = bigger;
                    }
                    int space = _zipBuffer.Length - length;
                    int written = _deflater.Deflate(_zipBuffer, length, space);
                    length += written;
                    // Output stops short of the free space only when the input and the flush are
                    // all written out.
                    if (written < space)
                        break;
                }

                var info = new ZipInfo();
                info.ArrayByte = _zipBuffer;
                info.Length = length;
                return info;
            }
        }

        public static byte[] UnGZipByteArray(byte[] gzipData)
        {
            using (var input = new GZipInputStream(new MemoryStream(gzipData)))
            using (var output = new MemoryStream())
            {
                input.CopyTo(output);
                return output.ToArray();
            }
        }

        /// <summary>
        /// Base64 text of compressed UTF-8 JSON: gzip (it starts with 1F 8B) or a zlib stream.
        /// </summary>
        public static CommandData UnzipCompressedString(string compressed)
        {
            byte[] packed = Convert.FromBase64String(compressed);
            byte[] json;
            if (packed.Length > 1 && packed[0] == 0x1F && packed[1] == 0x8B)
            {
                json = UnGZipByteArray(packed);
            }
            else
            {
                using (var input = new InflaterInputStream(new MemoryStream(packed)))
                using (var output = new MemoryStream())
                {
                    input.CopyTo(output);
                    json = output.ToArray();
                }
            }
            return CommandDataConverter.FromJsonStringToCommandData(Encoding.UTF8.GetString(json), "unzipping compressed data");
        }
    }
}
