/*
 * Reduces a string to a one-character key. Printable ASCII characters pass through unchanged.
 * Other characters are encoded as GB2312, and their first two bytes are mapped to a capital letter
 * by range. Only the first result is kept, and null or empty input yields "1".
 */
using System;
using System.Text;

namespace RALMETEC.Broker.Plugin.Utils
{
    public class ChinesePYHelper
    {
        /// <summary>
        /// Registers the code-page provider so that Encoding.GetEncoding("gb2312") resolves on .NET
        /// Core and later; without it, that call throws.
        /// </summary>
        static ChinesePYHelper()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public static string GetFirstPY(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return "1";
            }

            string pyStr = string.Empty;
            // Every character is converted, even though only the first output character is
            // returned.
            foreach (var item in str)
            {
                pyStr += GetPYChar(item);
            }

            if (string.IsNullOrEmpty(pyStr))
            {
                return "1";
            }

            return pyStr.Substring(0, 1);
        }

        /// <summary>
        /// Returns a one-character string; ASCII 32 to 126 comes back as itself, so "a" stays
        /// lowercase.
        /// </summary>
        private static string GetPYChar(char c)
        {
            string py = c.ToString();
            if (c >= 32 && c <= 126)
            {
                return py;
            }

            // The three-byte buffer means that when the encoding yields a single byte, array[1]
            // reads as zero.
            byte[] array = new byte[3];
            byte[] bytes = System.Text.Encoding.GetEncoding("gb2312").GetBytes(py);
            Array.Copy(bytes, array, bytes.Length);
            // Combines the first two bytes big-endian: bytes 0xB0 and 0xC4 give 0xB0*256 + 0xC4 =
            // 0xB0C4.
            int i = (short)(array[0] - '\0') * 256 + ((short)(array[1] - '\0'));

            //根据字节码指出对应的字母 
            if (i < 0xB0A1) 
            {
                return "*";
            }

            // Each test returns the letter of the first range whose upper bound exceeds i. For
            // example, 0xB0C4 passes the 0xB0A1 test and stops here as "A". Codes below 0xB0A1
            // give "*", and the letters I, U and V are never returned.
            if (i < 0xB0C5)
            {
                return "A";
            }

            if (i < 0xB2C1)
            {
                return "B";
            }

            if (i < 0xB4EE)
            {
                return "C";
            }

            if (i < 0xB6EA)
            {
                return "D";
            }

            if (i < 0xB7A2)
            {
                return "E";
            }

            if (i < 0xB8C1)
            {
                return "F";
            }

            if (i < 0xB9FE)
            {
                return "G";
            }

            if (i < 0xBBF7)
            {
                return "H";
            }

            if (i < 0xBFA6)
            {
                return "J";
            }

            if (i < 0xC0AC)
            {
                return "K";
            }

            if (i < 0xC2E8)
            {
                return "L";
            }

            if (i < 0xC4C3)
            {
                return "M";
            }
            if (i < 0xC5B6)
            {
                return "N";
            }

            if (i < 0xC5BE)
            {
                return "O";
            }

            if (i < 0xC6DA)
            {
                return "P";
            }

            if (i < 0xC8BB)
            {
                return "Q";
            }

            if (i < 0xC8F6)
            {
                return "R";
            }

            if (i < 0xCBFA)
            {
                return "S";
            }

            if (i < 0xCDDA)
            {
                return "T";
            }

            if (i < 0xCEF4)
            {
                return "W";
            }

            if (i < 0xD1B9)
            {
                return "X";
            }

            if (i < 0xD4D1)
            {
                return "Y";
            }
            if (i < 0xD7FA)
            {
                return "Z";
            }

            // Codes at or above 0xD7FA fall outside every range and also give "*".
            return "*";
        }
    }
}
