/*
 * Tests the matching server client against a fake server on the bus. Each call's request is
 * captured as JSON under its topic and the canned reply is parsed into the method's reply object.
 * The tests check that fields reach the right topics, that replies with data are read, and that a
 * failure code or no reply is not a success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using RALMETEC.Matching.Plugin.Model;
using RALMETEC.Matching.Plugin.Utils;
using Xunit;
using static RALMETEC.Matching.Plugin.Utils.MatchingCEDASvr;

namespace RALMETEC.Tests.Matching
{
    [Collection("bus")]
    public class MatchingCEDASvrTests : IDisposable
    {
        /// <summary>
        /// "0000" is the code these tests treat as success.
        /// </summary>
        private const string Ok = "{\"Code\":\"0000\"}";
        private readonly MatchingCEDASvr svr = MatchingCEDASvr.Instance;
        private readonly SharedState state = new SharedState();

        public void Dispose()
        {
            state.Dispose();
        }

        /// <summary>Plays the matching server on these topics: keeps each request by topic and answers with reply.</summary>
        private Dictionary<string, JToken> Serve(string reply, params string[] topics)
        {
            var requests = new Dictionary<string, JToken>();
            foreach (string topic in topics)
            {
                state.Serve(SvrId, topic, content =>
                {
                    // The request is parsed to a JToken so the assertions can index into its
                    // fields.
                    requests[topic] = JToken.Parse(content);
                    return reply;
                });
            }
            return requests;
        }

        [Fact]
        public void SessionGroupAndSheetChangesReachTheirTopicAndReportSuccess()
        {
            // One success reply serves all five topics at once.
            var sent = Serve(Ok, topic_AddSession, topic_SessionMatching, topic_SendSession, topic_SaveGroup, topic_UpdateExeorder);

            Assert.True(svr.addSession(new MatchingModel { Action = "0", id = "s1" }).IsSuccess());
            Assert.True(svr.SessionMatching(new Sessiondetail { id = "d1", matchingAction = "0" }).IsSuccess());
            Assert.True(svr.SendSession(new SendInput { action = "1", orderList = new List<ordermodel> { new ordermodel { id = "e1", sessiondetailid = "d1" } } }).IsSuccess());
            // A non-ASCII group name checks that the text survives serialization; the list goes
            // out as a JSON array, hence the [0] below.
            Assert.True(svr.SaveGroup(new List<GroupTotalModel> { new GroupTotalModel { groupname = "群发组1" } }).IsSuccess());
            Assert.True(svr.UpdateExeorder(new ExeorderInput { Action = "2", execorder = new ExecorderModel { id = "e1", qty = 6 } }).IsSuccess());

            Assert.Equal("s1", (string)sent[topic_AddSession]["id"]);
            Assert.Equal("0", (string)sent[topic_SessionMatching]["matchingAction"]);
            Assert.Equal("d1", (string)sent[topic_SendSession]["orderList"][0]["sessiondetailid"]);
            Assert.Equal("群发组1", (string)sent[topic_SaveGroup][0]["groupname"]);
            // The qty set as an integer 6 is read back from the JSON as a decimal.
            Assert.Equal(6m, (decimal)sent[topic_UpdateExeorder]["execorder"]["qty"]);
        }

        [Fact]
        public void TheSummaryGetsTheDaysConfirmationsAndTheChangeLogOfOne()
        {
            // The canned reply holds one session whose confirmation list has one entry with a
            // bridge code.
            var query = Serve("{\"Code\":\"0000\",\"datas\":[{\"sessionName\":\"Session 1\",\"execordersList\":[{\"id\":\"e1\",\"qty\":10,\"bridgecode\":\"b1\"}]}]}", topic_SelectedExeorder);
            // Each log entry carries only some bank code fields, so the assertions read the field
            // each one has.
            var log = Serve("{\"Code\":\"0000\",\"datas\":[{\"action\":\"2\",\"qty\":10,\"ofrbankcode\":\"A\"},{\"action\":\"2\",\"qty\":8,\"bridgebankcode\":\"C\"}]}", topic_ExeorderLogs);

            // The createtime string is expected to reach the server unchanged.
            SessionExeOrderReplyPo day = svr.Selectedexeorder(new ExeorderInput { Action = "0", createtime = "2024-03-05 00:00:00" });
            // Asking for one confirmation's change log sends an object whose id field is "e1".
            LogsReplyPo changes = svr.SelecExeordertLogs("e1");

            Assert.Equal("2024-03-05 00:00:00", (string)query[topic_SelectedExeorder]["createtime"]);
            Assert.True(day.IsSuccess());
            Assert.Equal("Session 1", day.datas.Single().sessionName);
            Assert.Equal("b1", day.datas.Single().execordersList.Single().bridgecode);
            Assert.Equal("e1", (string)log[topic_ExeorderLogs]["id"]);
            Assert.True(changes.IsSuccess());
            Assert.Equal(new[] { 10m, 8m }, changes.datas.Select(c => c.qty));
            Assert.Equal(("A", "C"), (changes.datas[0].ofrbankcode, changes.datas[1].bridgebankcode));
        }

        [Theory]
        [InlineData("{\"Code\":\"0007\",\"Msg\":\"no\"}", false)]
        [InlineData(null, null)]
        public void AFailedOrMissingReplyIsNotASuccess(string answer, bool? success)
        {
            Serve(answer, topic_SendSession);

            Assert.Equal(success, svr.SendSession(new SendInput { action = "1" })?.IsSuccess());
        }
    }
}
