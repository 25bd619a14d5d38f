// Stand-in for the local QQ client, a host program on the broker's machine that is not rebuilt: it
// takes each message the broker plug-in queues for it (ConfInfo.UISendQQ), in order, and logs it
// instead of sending it.
using RALMETEC.Frame.Utils;

namespace RALMETEC.Stubs.QQ
{
    public static class LocalQQClient
    {
        /// <summary>Sends text to the QQ number qq; here it is written to the log.</summary>
        public static void Send(string qq, string text)
        {
            LogHelper.Info("QQ to " + qq + ": " + text);
        }
    }
}
