/*
 * Runs the deal-slip helper against an HttpListener that the tests serve themselves under "/dcs/"
 * on a free loopback port. The constructor starts the listener, points the dcsHttpUrl system
 * parameter at it and sets the local user. Dispose closes the listener and restores the parameter.
 * Serve records every request in asked before the current answer function and status build the
 * reply. So each test sets answer or status first, calls DcsDealHelper, then checks both the
 * helper's result and what reached the server.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Bill.Plugin.Model.DcsModel;
using RALMETEC.Bill.Plugin.Utils;
using RALMETEC.Bill.Plugin.Utils.DcsConsts;
using RALMETEC.Frame.Utils;
using Xunit;

namespace RALMETEC.Tests.Bill
{
    /// <summary>
    /// The deal slip's requests (DcsDealHelper) against the test's own DCS server on 127.0.0.1, at the
    /// address the dcsHttpUrl system parameter gives; the DCS pushes.
    /// </summary>
    [Collection("bus")]
    public class DcsDealTests : IDisposable
    {
        /// <summary>
        /// Joined per test instance and released last in Dispose, after the system parameters are
        /// restored.
        /// </summary>
        private readonly SharedState state = BillTestEnv.Join();
        private readonly HttpListener server = new HttpListener();
        /// <summary>
        /// Path and body of each request in arrival order; Serve adds to it under a lock because it
        /// runs on a pool thread.
        /// </summary>
        private readonly List<(string Path, string Body)> asked = new List<(string, string)>();
        /// <summary>
        /// Read before the constructor pushes the test URL, so Dispose can put the earlier value
        /// back.
        /// </summary>
        private readonly string dcsHttpUrl = BillSystemParasManage.Instance().DcsHttpUrl;
        /// <summary>
        /// Called for every request and replies "{}" unless a test replaces it; status below
        /// likewise applies to every reply, error statuses included.
        /// </summary>
        private Func<string, string, string> answer = (path, body) => "{}";
        private int status = 200;

        public DcsDealTests()
        {
            int port = SharedState.FreePort();
            server.Prefixes.Add("http://127.0.0.1:" + port + "/dcs/");
            server.Start();
            Task.Run(Serve);
            LocalEnv.UserInfo = new UserInfo { UserId = "u1", UserName = "u1", SessionID = "s1" };
            // queryDcsDeal lists, per user id, further user ids; the first test expects only u1
            // and u2 in the query, so neither the empty id nor the u3 entry reaches it.
            BillTestEnv.Push(BillCEDASvr.Instance.Topic_SystemParas, new BillSystemParameter
            {
                dcsHttpUrl = "http://127.0.0.1:" + port + "/dcs",
                queryDcsDeal = "[{\"UserId\":\"u1\",\"Users\":[{\"UserId\":\"u2\"},{\"UserId\":\"\"}]},{\"UserId\":\"u3\",\"Users\":[{\"UserId\":\"u4\"}]}]"
            });
        }

        private async Task Serve()
        {
            // GetContextAsync throws once Dispose closes the listener, and that is what ends this
            // loop.
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await server.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                string path = context.Request.Url.AbsolutePath;
                lock (asked)
                {
                    // Recorded before answer runs, so inside answer asked.Count already counts the
                    // current request; the upload test relies on that.
                    asked.Add((path, body));
                }
                byte[] reply = Encoding.UTF8.GetBytes(answer(path, body));
                context.Response.StatusCode = status;
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            // Closed first so Serve stops before the parameters change back.
            server.Close();
            // queryDcsDeal goes back to an empty list so later tests in the collection see no deal
            // users.
            BillTestEnv.Push(BillCEDASvr.Instance.Topic_SystemParas, new BillSystemParameter { dcsHttpUrl = dcsHttpUrl, queryDcsDeal = "[]" });
            state.Dispose();
        }

        private static DcsOrderModel Deal(string id, string status = "0")
        {
            return new DcsOrderModel { contractId = id, orderNo = "N" + id, dealStatus = status };
        }

        [Fact]
        public void QueryReadsEveryPageOfTheUsersAndDesignatedDeals()
        {
            answer = (path, body) =>
            {
                var req = JsonConvert.DeserializeObject<DcsQueryModel>(body);
                // Page one holds two deals and any other page holds one; with length "3" the
                // helper must ask a second time to reach C3 and then stop, as the two recorded
                // requests show.
                var page = req.pageNum == "1" ? new[] { Deal("C1"), Deal("C2") } : new[] { Deal("C3") };
                return JsonConvert.SerializeObject(new DcsQueryResponseModel { result = page.ToList(), length = "3" });
            };

            List<DcsOrderModel> deals = DcsDealHelper.Query(new DateTime(2025, 3, 1), new DateTime(2025, 3, 5), " N7 ", out string msg);

            Assert.Equal(new[] { "C1", "C2", "C3" }, deals.Select(d => d.contractId));
            Assert.Equal(new[] { "/dcs/query", "/dcs/query" }, asked.Select(a => a.Path));
            // Params is itself a JSON string inside the query body, so it is deserialized twice;
            // the order number arrives trimmed and each date as year-month-day text.
            var details = JsonConvert.DeserializeObject<DcsQueryDetailsModel>(JsonConvert.DeserializeObject<DcsQueryModel>(asked[0].Body).Params);
            Assert.Equal(new[] { "u1", "u2" }, details.billBrokerId);
            Assert.Equal(("2025-03-01", "2025-03-05", "N7"), (details.startDate.Single(), details.endDate.Single(), details.orderNo.Single()));
        }

        [Fact]
        public void SaveAndDeleteAreAcceptedOnlyWhenTheResultReadsSuccess()
        {
            // Only a delete of C1 gets "success"; every other path, the save included, gets an
            // error text that Save must pass out as its message.
            answer = (path, body) => path == "/dcs/delete/C1" ? "{\"result\":\"success\"}" : "{\"result\":\"机构不存在\"}";

            Assert.True(DcsDealHelper.Delete(Deal("C1"), out string deleted));
            Assert.False(DcsDealHelper.Save(new DcsOrderModel { bidBankName = "甲银行", price = "1.5" }, out string saved));

            // Delete posts an empty JSON object; the contract id travels in the path.
            Assert.Equal("{}", asked[0].Body);
            Assert.Equal("机构不存在", saved);
            Assert.Equal(("/dcs/save", "甲银行"), (asked[1].Path, (string)JObject.Parse(asked[1].Body)["bidBankName"]));
        }

        [Fact]
        public void AFailingServerGivesNoDealsAndRefusesEachRequest()
        {
            // The replies still carry "{}"; only the 500 status makes each call fail.
            status = 500;

            Assert.Null(DcsDealHelper.Query(DateTime.Today, DateTime.Today, null, out string msg));
            Assert.NotEmpty(msg);
            Assert.False(DcsDealHelper.Delete(Deal("C1"), out _));
            string file = state.TempFile(".xlsx");
            File.WriteAllText(file, "bills");
            Assert.Null(DcsDealHelper.Upload(file, out _));
            // Three calls, three requests: none of the helpers retries after the error.
            Assert.Equal(3, asked.Count);
        }

        [Fact]
        public void UploadGivesTheAttachmentIdOfTheBillList()
        {
            string file = state.TempFile(".xlsx");
            File.WriteAllText(file, "bills");
            // The first upload's reply carries resCode 0 and an attachment id; the second carries
            // resCode 3, which Upload answers with null and reports in its message as "(3)".
            answer = (path, body) => asked.Count == 1 ? "{\"data\":\"F1\",\"resCode\":0}" : "{\"data\":\"\",\"resCode\":3}";

            Assert.Equal("F1", DcsDealHelper.Upload(file, out _));
            Assert.Null(DcsDealHelper.Upload(file, out string msg));

            Assert.Equal("/dcs/upload", asked[0].Path);
            Assert.Contains(Path.GetFileName(file), asked[0].Body);
            Assert.Contains("(3)", msg);
        }

        [Fact]
        public void PushedDealsReplaceTheShownOnesAndNewOnesComeFirst()
        {
            var shown = new ObservableCollection<DcsOrderModel> { Deal("C1"), Deal("C2") };
            Action<List<DcsOrderModel>> slip = list => DcsDealHelper.Merge(shown, list);
            // Merge serves as the slip's handler here; it is removed in finally so the singleton
            // handler keeps no reference to this list after the test.
            BillOfferHandler.Instance.OnDcsOrderUpdate += slip;
            try
            {
                // Push has delivered the message before it returns, since the assertions below
                // read shown directly.
                BillTestEnv.Push(BillCEDASvr.Instance.Topic_dcsOrderUpdateTopic, new DcsOrderPoModel
                {
                    method = "update",
                    result = JsonConvert.SerializeObject(new[] { Deal("C2", "7"), Deal("C3") })
                });
            }
            finally
            {
                BillOfferHandler.Instance.OnDcsOrderUpdate -= slip;
            }

            // C3 is new and goes in front; C2 is replaced where it stood, and its status "7" now
            // reads as the display text asserted below.
            Assert.Equal(new[] { "C3", "C1", "C2" }, shown.Select(d => d.contractId));
            Assert.Equal("已毁单", shown[2].DealStatusDisplay);
        }
    }
}
