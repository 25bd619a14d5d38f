using System.Collections.Generic;
using Ats.Foundation.Message;
using Newtonsoft.Json.Linq;
using RALMETEC.Matching.Plugin.Model;
using RALMETEC.Matching.Plugin.Utils;
using Xunit;

namespace RALMETEC.Tests.Matching
{
    [Collection("bus")]
    public class MatchingCEDASvrTests
    {
        private const string Ok = "{\"Code\":\"0000\"}";

        /// <summary>Plays the matching server on a topic: keeps the request and answers with reply.</summary>
        private static JObject[] Serve(string topic, string reply)
        {
            MessageBus.Reset();
            var request = new JObject[1];
            MessageBus.RegisterHandler(MatchingCEDASvr.SvrId, topic, content =>
            {
                request[0] = JToken.Parse(content) as JObject ?? new JObject { ["list"] = JToken.Parse(content) };
                return reply;
            });
            return request;
        }

        [Fact]
        public void AddSessionSendsTheSessionAndReturnsTheReply()
        {
            var request = Serve(MatchingCEDASvr.topic_AddSession, Ok);
            var model = new MatchingModel
            {
                Action = "0",
                sessionfromtime = "2024-03-05 10:00:00",
                sessiondetails = new List<Sessiondetail> { new Sessiondetail { goodscode = "NCD", tenor = "1M", price = 2.5m } }
            };

            BaseReplyPo reply = MatchingCEDASvr.Instance.addSession(model);

            Assert.True(reply.IsSuccess());
            Assert.Equal("0", (string)request[0]["Action"]);
            Assert.Equal("NCD", (string)request[0]["sessiondetails"][0]["goodscode"]);
            Assert.Equal(2.5m, (decimal)request[0]["sessiondetails"][0]["price"]);
        }

        [Theory]
        [InlineData("{\"Code\":\"0007\",\"Msg\":\"no\"}", false)]
        [InlineData("{}", false)]
        [InlineData(null, null)]
        public void AFailedOrMissingReplyIsNotASuccess(string answer, bool? success)
        {
            Serve(MatchingCEDASvr.topic_SendSession, answer);

            BaseReplyPo reply = MatchingCEDASvr.Instance.SendSession(new SendInput { action = "1" });

            Assert.Equal(success, reply?.IsSuccess());
        }

        [Fact]
        public void SendSessionSendsTheTickedOrders()
        {
            var request = Serve(MatchingCEDASvr.topic_SendSession, Ok);

            var reply = MatchingCEDASvr.Instance.SendSession(new SendInput
            {
                action = ((int)ActionEnum.SEND).ToString(),
                orderList = new List<ordermodel> { new ordermodel { id = "e1", sessiondetailid = "d1" } }
            });

            Assert.True(reply.IsSuccess());
            Assert.Equal("1", (string)request[0]["action"]);
            Assert.Equal("e1", (string)request[0]["orderList"][0]["id"]);
            Assert.Equal("d1", (string)request[0]["orderList"][0]["sessiondetailid"]);
        }

        [Fact]
        public void SessionMatchingSendsThePair()
        {
            var request = Serve(MatchingCEDASvr.topic_SessionMatching, Ok);
            var input = new Sessiondetail
            {
                id = "d1",
                sessionid = "s1",
                matchingAction = "0",
                sessionorders = new List<Sessionorder>
                {
                    new Sessionorder { id = "o1", side = "0", qty = 5 },
                    new Sessionorder { id = "o2", side = "1", qty = 5 }
                }
            };

            Assert.True(MatchingCEDASvr.Instance.SessionMatching(input).IsSuccess());
            Assert.Equal("0", (string)request[0]["matchingAction"]);
            Assert.Equal("o2", (string)request[0]["sessionorders"][1]["id"]);
            Assert.Equal("1", (string)request[0]["sessionorders"][1]["side"]);
        }

        [Fact]
        public void SaveGroupSendsEveryGroup()
        {
            var request = Serve(MatchingCEDASvr.topic_SaveGroup, Ok);
            var groups = new List<GroupTotalModel>
            {
                new GroupTotalModel { id = "3", groupname = "群发组1", groupUser = new List<GroupUserModel> { new GroupUserModel { bankagentcode = "张三", bankcode = "工行" } } },
                new GroupTotalModel { groupname = "群发组2", groupUser = new List<GroupUserModel>() }
            };

            Assert.True(MatchingCEDASvr.Instance.SaveGroup(groups).IsSuccess());
            Assert.Equal(2, ((JArray)request[0]["list"]).Count);
            Assert.Equal("工行", (string)request[0]["list"][0]["groupUser"][0]["bankcode"]);
        }

        [Fact]
        public void ExeorderLogsAskByIdAndReturnTheEntries()
        {
            var request = Serve(MatchingCEDASvr.topic_ExeorderLogs,
                "{\"Code\":\"0000\",\"datas\":[{\"action\":\"2\",\"qty\":10,\"ofrbankcode\":\"A\"},{\"action\":\"2\",\"qty\":8,\"bridgebankcode\":\"C\"}]}");

            LogsReplyPo reply = MatchingCEDASvr.Instance.SelecExeordertLogs("e9");

            Assert.Equal("e9", (string)request[0]["id"]);
            Assert.True(reply.IsSuccess());
            Assert.Equal(2, reply.datas.Count);
            Assert.Equal(8m, reply.datas[1].qty);
            Assert.Equal("C", reply.datas[1].bridgebankcode);
        }

        [Fact]
        public void SelectedexeorderAsksByDateAndReturnsTheSessions()
        {
            var request = Serve(MatchingCEDASvr.topic_SelectedExeorder,
                "{\"Code\":\"0000\",\"datas\":[{\"sessionName\":\"Session 1\",\"sessionfromtime\":\"2024-03-05 10:00:00\"," +
                "\"execordersList\":[{\"id\":\"e1\",\"goodscode\":\"NCD\",\"price\":2.5,\"qty\":10,\"bridgecode\":\"b1\"}]}]}");

            var reply = MatchingCEDASvr.Instance.Selectedexeorder(new ExeorderInput
            {
                Action = ((int)ActionEnum.INQUIRY).ToString(),
                createtime = "2024-03-05 00:00:00"
            });

            Assert.Equal("0", (string)request[0]["Action"]);
            Assert.Equal("2024-03-05 00:00:00", (string)request[0]["createtime"]);
            Assert.True(reply.IsSuccess());
            Assert.Equal("Session 1", reply.datas[0].sessionName);
            Assert.Equal(10m, reply.datas[0].execordersList[0].qty);
            Assert.Equal("b1", reply.datas[0].execordersList[0].bridgecode);
        }

        [Fact]
        public void UpdateExeorderSendsTheChangedSheet()
        {
            var request = Serve(MatchingCEDASvr.topic_UpdateExeorder, Ok);

            var reply = MatchingCEDASvr.Instance.UpdateExeorder(new ExeorderInput
            {
                Action = ((int)ActionEnum.CHANGE).ToString(),
                execorder = new ExecorderModel { id = "e1", qty = 6, ofrbridge = "C" }
            });

            Assert.True(reply.IsSuccess());
            Assert.Equal("2", (string)request[0]["Action"]);
            Assert.Equal(6m, (decimal)request[0]["execorder"]["qty"]);
            Assert.Equal("C", (string)request[0]["execorder"]["ofrbridge"]);
        }
    }
}
