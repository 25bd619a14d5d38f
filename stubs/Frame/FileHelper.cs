// Stand-in for the host framework's file helper (RALMETEC.Frame.Utils.FileHelper): uploads a file
// over HTTP as a multipart form; sends the newest log files on the bus topic RALMETEC_Logs.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Ats.Foundation.Message;

namespace RALMETEC.Frame.Utils
{
    public static class FileHelper
    {
        /// <summary>
        /// Posts the file with the form fields offerId and sid; returns the response text, or null
        /// when the upload fails.
        /// </summary>
        public static string HttpUploadFile(string url, string file, string offerId, string sessionId)
        {
            try
            {
                using (var client = new HttpClient())
                using (var form = new MultipartFormDataContent())
                using (var stream = File.OpenRead(file))
                {
                    form.Add(new StringContent(offerId ?? ""), "offerId");
                    form.Add(new StringContent(sessionId ?? ""), "sid");
                    form.Add(new StreamContent(stream), "file", Path.GetFileName(file));
                    HttpResponseMessage response = client.PostAsync(url, form).Result;
                    response.EnsureSuccessStatusCode();
                    return response.Content.ReadAsStringAsync().Result;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("upload " + file, ex);
                return null;
            }
        }

        public const string Topic_Logs = "RALMETEC_Logs";

        /// <summary>Sends at most fileCount log files of the log folder, newest first.</summary>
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
