// Stand-in for the local QQ client, a host program on the broker's machine that is not rebuilt, reached
// through the host framework (RALMETEC.Frame.Utils): the broker plug-in's own queue (QQMsgHandler, with
// ConfInfo.UISendQQ) hands it each message, in order; it logs the message instead of sending it.
namespace RALMETEC.Frame.Utils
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
