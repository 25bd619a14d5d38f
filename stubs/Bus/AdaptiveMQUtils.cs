// Stand-in for the message-bus client's helpers (com.adaptiveMQ2.utils): gzip of a text, as Base64.
using System;
using System.Text;
using RALMETEC.Frame.Utils;

namespace com.adaptiveMQ2.utils
{
    public static class Utils
    {
        public static string gzipStr(string text)
        {
            return Convert.ToBase64String(ByteHelper.Compress(Encoding.UTF8.GetBytes(text ?? string.Empty)));
        }
    }
}
