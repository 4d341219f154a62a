/*
 * Packs a string into Base64 text of zlib-compressed bytes and reverses it. DecompressString
 * expects exactly the text that CompressString produced.
 */
using System.Collections.Generic;
using System.IO.Compression;
using System.IO;
using System.Text;
using System;

namespace ZentaDex.Settings.Support
{

    public static class Compression
    {
        public static string CompressString(string s)
        {
            // Encoding.Default is UTF-8 on .NET Core and later, which matches the StreamReader's
            // default UTF-8 decoding in DecompressString.
            byte[] data = Encoding.Default.GetBytes(s);

            using (MemoryStream input = new MemoryStream(data))
            {
                using (MemoryStream output = new MemoryStream())
                {
                    using (ZLibStream zlib = new ZLibStream(output, CompressionLevel.Optimal))
                    {
                        // The zlib stream is disposed before ToArray, so its final compressed
                        // block has been flushed into output.
                        input.CopyTo(zlib);
                    }
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        public static string DecompressString(string s)
        {
            byte[] ab = Convert.FromBase64String(s);
            using (MemoryStream input = new MemoryStream(ab))
            {
                using (ZLibStream zlib = new ZLibStream(input, CompressionMode.Decompress))
                {
                    // Invalid Base64 or corrupt zlib data throws rather than returning an empty
                    // string.
                    using (StreamReader reader = new StreamReader(zlib))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
        }
    }
}
