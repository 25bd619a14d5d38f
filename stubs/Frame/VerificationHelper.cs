// Stand-in for the host framework's input checks (RALMETEC.Frame.Utils.VerificationHelper).
using System.Text.RegularExpressions;

namespace RALMETEC.Frame.Utils
{
    public static class VerificationHelper
    {
        /// <summary>Whether the text is a whole number: digits only, with an optional minus sign.</summary>
        public static bool IsNumberInt(string text)
        {
            return !string.IsNullOrEmpty(text) && Regex.IsMatch(text, @"^-?\d+$");
        }
    }
}
