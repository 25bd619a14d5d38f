// Stand-in for the host framework's file helper (RALMETEC.Frame.Utils.FileHelper): uploads a file
// over HTTP as a multipart form.
using System;
using System.IO;
using System.Net.Http;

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
    }
}
