// Stand-in for the host framework's byte helper (RALMETEC.Frame.Utils.ByteHelper): gzip compression.
using System.IO;
using System.IO.Compression;

namespace RALMETEC.Frame.Utils
{
    public static class ByteHelper
    {
        public static byte[] Compress(byte[] data)
        {
            using (var output = new MemoryStream())
            {
                using (var gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    gzip.Write(data, 0, data.Length);
                }
                return output.ToArray();
            }
        }
    }
}
