// Stand-in for the host's log upload (RALMETEC.Common.FileHelper.FileHelper): sends the newest log
// files of the log folder on the bus topic RALMETEC_Logs, where the support side collects them.
using System.IO;
using System.Linq;
using Ats.Foundation.Message;
using RALMETEC.Frame.Utils;

namespace RALMETEC.Common.FileHelper
{
    public static class FileHelper
    {
        public const string Topic_Logs = "RALMETEC_Logs";

        /// <summary>Sends at most fileCount log files, newest first.</summary>
        public static void SendLogs(int fileCount)
        {
            var folder = new DirectoryInfo(Path.GetDirectoryName(LogHelper.LogFile));
            if (!folder.Exists)
            {
                return;
            }
            foreach (var file in folder.GetFiles("*.log").OrderByDescending(f => f.LastWriteTime).Take(fileCount))
            {
                MessageBus.Publish(Topic_Logs, file.Name + "\n" + File.ReadAllText(file.FullName));
            }
        }
    }
}
