// Stand-in for the host's common enum helpers (RALMETEC.Common.EnumExt): the code enums of the
// plug-ins hold characters ('1', 'G'), and the servers send them as one-character strings.
using System;

namespace RALMETEC.Common
{
    public static class EnumExt
    {
        /// <summary>Whether the string is the enum member's character code, e.g. EChannel.对话 and "1".</summary>
        public static bool EqualsToValue(this Enum e, string value)
        {
            return ((char)Convert.ToInt32(e)).ToString() == value;
        }
    }
}
