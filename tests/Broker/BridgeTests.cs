/*
 * Tests the bridge features of the broker plugin against the message bus. SharedState answers
 * requests on the "BrokerSvr" server: each test registers a reply per topic, then calls the
 * singleton handler, the BridgeHelper or BrokerCEDAServer. Results are checked either in the
 * return values or in the JSON the code sent. Sends that go through the order queue are made
 * inside an OrderLoop, and the test waits on a counter for the request to arrive. Some tests
 * register a null handler for a topic, which leaves that request without an answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Ats.Foundation.Message;
using Newtonsoft.Json.Linq;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Model.CrossBridge;
using RALMETEC.Broker.Plugin.UI.BridgeDesign;
using RALMETEC.Broker.Plugin.Utils;
using RALMETEC.Frame.Utils;
using Xunit;

namespace RALMETEC.Tests.Broker
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another. These tests share the singleton
    /// handlers, the static LocalEnv.UserInfo and the bus registrations, so they must not overlap.
    /// </summary>
    [Collection("bus")]
    public class BridgeTests : IDisposable
    {
        /// <summary>
        /// Server name that every Serve and RegisterHandler call in this class answers on.
        /// </summary>
        private const string Svr = "BrokerSvr";
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own SharedState,
        /// which Dispose releases.
        /// </summary>
        private readonly SharedState state = new SharedState();

        public BridgeTests()
        {
            // LocalEnv.UserInfo is static and other test classes set their own user, so it is set
            // again before every test.
            LocalEnv.UserInfo = new UserInfo { UserId = "1001", FullName = "经纪人甲", SessionID = "s1" };
        }

        public void Dispose()
        {
            state.Dispose();
        }

        private static UserBridge Bridge(string id, string inst, string trader)
        {
            return new UserBridge { bridgeId = id, bankId = inst, bankName = "银行" + inst, bankAgentId = trader, bankAgentName = "交易员" + trader };
        }

        private void LoadOrders(params OrderPo[] orders)
        {
            // Answers queryOrders with these orders and code "0000". Load is called at once, so
            // OrderHandler's cache holds them before any bridge is sent against them.
            state.Serve(Svr, "queryOrders", r => MsgHelper.Serializer(new OrderReplyPo { Code = "0000", datas = orders.ToList() }));
            OrderHandler.Instance.Load();
        }

        [Fact]
        public void UserBridgesLoadAndStayWithoutAReply()
        {
            var served = new List<UserBridge> { Bridge("b1", "i1", "t1"), Bridge("b2", "i2", "t2") };
            state.Serve(Svr, "queryUserBridge", r => MsgHelper.Serializer(new QueryUserBridgeReplyPo { Code = "0000", Data = served }));
            var handler = UserBridgeHandler.Instance;

            handler.Load();
            // GetBridgeById matches on institution id and trader id, not on bridgeId: ("i2", "t2")
            // finds b2.
            Assert.Equal("银行i2(交易员t2)", handler.GetBridgeById("i2", "t2").InstTraderShow);
            // ("i1", "t2") mixes the institution of b1 with the trader of b2, so it finds no
            // bridge.
            Assert.Null(handler.GetBridgeById("i1", "t2"));

            // With the handler removed, the second Load gets no reply. The test expects the list
            // from the first load to stay rather than be emptied.
            MessageBus.RegisterHandler(Svr, "queryUserBridge", null);
            handler.Load();
            Assert.Equal(new[] { "b1", "b2" }, handler.Bridges.Select(b => b.bridgeId));
        }

        /// <summary>
        /// IsGVN true puts trader A on the Ofr side. With "B,O" the bridge sits between both sides:
        /// A gives to the bridge, and the bridge gives to B. With "B" and A on the Bid side, the
        /// bridge gives to A. With "O" and B on the Ofr side, B gives to the bridge.
        /// </summary>
        [Theory]
        [InlineData(true, "B,O", "240210.IB 24国开10 2.15 5000 +1/+0 甲(张) 出给 桥行(王) 出给 乙(李)")]
        [InlineData(false, "B", "240210.IB 24国开10 2.15 5000 +1/+0 桥行(王) 出给 甲(张)")]
        [InlineData(false, "O", "240210.IB 24国开10 2.15 5000 +1/+0 乙(李) 出给 桥行(王)")]
        public void BridgeTextRunsFromOfrThroughTheBridgeToBid(bool ofrIsA, string bridgeType, string expected)
        {
            // The prefix is code, short name, price, qty and then the Ofr/Bid settlements;
            // settlementtype2 comes before settlementType, giving "+1/+0".
            var order = new OrderDetailPo { goodsCode = "240210.IB", goodsShortName = "24国开10", price = 2.15m, qty = 5000, settlementtype2 = "+1", settlementType = "+0", IsGVN = ofrIsA, TraderAInfo = "甲(张)", TraderBInfo = "乙(李)" };

            Assert.Equal(expected, BridgeHelper.CreateBridgeTxt(order, bridgeType, new UserBridge { bankName = "桥行", bankAgentName = "王" }));
        }

        [Fact]
        public void SentTextAddsFeeSendToChannelAndRemark()
        {
            var order = new OrderDetailPo { bridgefee = "1", bridgefee2 = "2", bridgesendto = "前台", bridgesendto2 = "前台", bridgechannel = "6", bridgechannel2 = "1" };

            // Fees are joined as "1/2". The send-to appears once because both sides say "前台".
            // Channels "6" and "1" are expected as 固收/对话, and the bridge remark comes last.
            Assert.Equal("7  文本 桥费:1/2 发给:前台 固收/对话 尽快", BridgeHelper.GetBridgeTxt(order, new UserBridge { remark = "尽快" }, "7  文本"));
            // With no fee, send-to, channel or remark, the text given comes back unchanged.
            Assert.Equal("7  文本", BridgeHelper.GetBridgeTxt(new OrderDetailPo(), new UserBridge(), "7  文本"));
        }

        [Fact]
        public void AddedBridgeReachesTheServerAsAnOrderUpdate()
        {
            // Seq 8 belongs to e2, which carries delflag "1" and so counts as deleted.
            LoadOrders(new OrderPo { id = "o1", execOrders = { new OrderDetailPo { execId = "e1", seq = 7 }, new OrderDetailPo { execId = "e2", seq = 8, delflag = "1" } } });
            var sent = new List<JToken>();
            // The update is sent from the order loop, not from the test thread, so the test waits
            // on this counter for the single request.
            var one = new CountdownEvent(1);
            state.Serve(Svr, "updateExecOrder", r => { sent.Add(JToken.Parse(r)); one.Signal(); return "{\"Code\":\"0000\"}"; });
            using (new OrderLoop())
            {
                // Seq "8" only matches the deleted leg, so nothing is returned and nothing is
                // sent.
                Assert.Null(BridgeHelper.SendBridge("8", Bridge("b1", "i1", "t1"), ECommandType.添加桥));
                // The leading space in " 7" is tolerated, and seq 7 finds e1.
                Assert.Equal("e1", BridgeHelper.SendBridge(" 7", Bridge("b1", "i1", "t1"), ECommandType.添加桥).execId);

                // The wait stays inside the using block so the loop is still running when the
                // request goes out.
                Assert.True(one.Wait(5000));
            }
            var exec = sent.Single()["execOrders"][0];
            Assert.Equal("o1", (string)sent[0]["id"]);
            Assert.Equal((int)ECommandType.添加桥, (int)exec["commandType"]);
            Assert.Equal("i1", (string)exec["bridgeOrder"]["instId"]);
            Assert.Equal("t1", (string)exec["bridgeOrder"]["instTradeId"]);
            // A bridge being added carries no reserveBrokerId.
            Assert.Null((string)exec["bridgeOrder"]["reserveBrokerId"]);
        }

        private static OrderDetailPo Deal(string execId, int seq, string goods, decimal price, string bridgeTime, string delflag = null)
        {
            // A null bridgeTime leaves bridgeOrder null, which marks a leg with no bridge.
            return new OrderDetailPo { execId = execId, seq = seq, goodsCode = goods, price = price, dealdate2 = "20240301", delflag = delflag, bridgeOrder = bridgeTime == null ? null : new bridgeOrder { createTime = bridgeTime } };
        }

        [Fact]
        public void BridgeListKeepsBridgedLiveDealsSortedByBridgeTimeOrByGroup()
        {
            // e4 has no bridge and e5 is deleted, so only e1 (goods B, 10:00), e2 (A, 09:00) and
            // e3 (A, 10:00) can appear in the list.
            var orders = new List<OrderPo>
            {
                new OrderPo { id = "o1", createTime = 3, execOrders = { Deal("e1", 3, "B", 1m, "10:00"), Deal("e4", 4, "A", 1m, null), Deal("e5", 5, "A", 1m, "08:00", "1") } },
                new OrderPo { id = "o2", createTime = 2, execOrders = { Deal("e2", 1, "A", 2m, "09:00") } },
                new OrderPo { id = "o3", createTime = 1, execOrders = { Deal("e3", 2, "A", 1m, "10:00") } },
            };

            // Sorted by bridge time, e2 at 09:00 comes first. e3 and e1 tie at 10:00 and are
            // expected as e3 then e1. Under 全部 the text "A" does not exclude e1, whose goods are
            // B.
            Assert.Equal(new[] { "e2", "e3", "e1" }, BridgeHelper.GetBridgeOrders(orders, EFilterType.全部, "A", false).Select(d => d.execId));
            // The group sort puts goods A before B. Within A, e3 at price 1 comes before e2 at
            // price 2.
            Assert.Equal(new[] { "e3", "e2", "e1" }, BridgeHelper.GetBridgeOrders(orders, EFilterType.全部, null, true).Select(d => d.execId));
            // 债券 with "A" keeps only the legs with goods A.
            Assert.Equal(new[] { "e2", "e3" }, BridgeHelper.GetBridgeOrders(orders, EFilterType.债券, "A", false).Select(d => d.execId));
            // 编号 "3" finds the leg with seq 3, which is e1. Deal never sets orderId, so "o1" must
            // come from the parent order.
            Assert.Equal("o1", BridgeHelper.GetBridgeOrders(orders, EFilterType.编号, "3", false).Single().orderId);
        }

        [Fact]
        public void GroupSortPutsOfrThenBidInstitutionsInPinyinOrder()
        {
            // Puts A on the Ofr side (IsGVN) with the institution texts given for Ofr and Bid.
            OrderDetailPo Between(string execId, string ofr, string bid)
            {
                var deal = Deal(execId, 1, "A", 1m, "10:00");
                deal.IsGVN = true;
                deal.TraderAInfo = ofr;
                deal.TraderBInfo = bid;
                return deal;
            }
            var orders = new List<OrderPo> { new OrderPo { id = "o1", execOrders = { Between("e1", "建行", "工行"), Between("e2", "工行", "中行"), Between("e3", "工行", "建行") } } };

            // Sorting by the pinyin of the Ofr institution puts 工行 (gong) before 建行 (jian), so e1
            // comes last. Between the two 工行 legs, Bid 建行 (jian) precedes 中行 (zhong), so e3 comes
            // before e2.
            Assert.Equal(new[] { "e3", "e2", "e1" }, BridgeHelper.GetBridgeOrders(orders, EFilterType.全部, null, true).Select(d => d.execId));
        }

        [Fact]
        public void GroupSortPutsADealWithoutPriceAfterTheOthers()
        {
            var unpriced = Deal("e1", 1, "A", 0m, "10:00");
            unpriced.price = null;
            var orders = new List<OrderPo> { new OrderPo { id = "o1", execOrders = { Deal("e2", 2, "A", 1m, "10:00"), unpriced } } };

            // The unpriced leg goes last even though its seq 1 is below the seq 2 of e2.
            Assert.Equal(new[] { "e2", "e1" }, BridgeHelper.GetBridgeOrders(orders, EFilterType.全部, null, true).Select(d => d.execId));
        }

        [Fact]
        public void BatchRunWithoutAReplyIsAFailureNotANullReply()
        {
            // Neither batch topic is served here. The run is expected to report a failure, and the
            // query an empty result rather than null.
            Assert.False(BrokerCEDAServer.Instance.RunBatchCrossBridgeOrders().Result.IsSuccess());
            Assert.Empty(BrokerCEDAServer.Instance.QueryBatchCrossBridgeOrders().Result);
        }

        [Fact]
        public void BridgeConfigIsSavedRowByRowAndReadFromTheServer()
        {
            var saved = new List<JToken>();
            state.Serve(Svr, "updateBridgeConfig", r => { saved.Add(JToken.Parse(r)); return "{\"Code\":\"0000\"}"; });
            state.Serve(Svr, "queryBridgeConfig", r => MsgHelper.Serializer(new BridgeConfigInfoResponse { Code = "0000", datas = new List<BridgeConfigInfo> { new BridgeConfigInfo { Priority = 2, BridgeOrderQuota = 7 } } }));
            var rows = new List<BridgeConfigInfo>
            {
                new BridgeConfigInfo { Priority = 1, InstId = "i1", InstTraderId = "t1", BridgeOrderQuota = 20, InstBlackListSettingList = new List<BlackListInstitution> { new BlackListInstitution { BlackListInstId = "x1" } } },
                new BridgeConfigInfo { Priority = 3, InstId = "i2", InstTraderId = "t2", BridgeOrderQuota = 5, InstBlackListSettingList = new List<BlackListInstitution>() },
            };

            // The test expects both rows to go out in a single updateBridgeConfig request, as a
            // JSON array in row order.
            BrokerCEDAServer.Instance.UpdateBridgeConfig(rows).Wait();
            var read = BrokerCEDAServer.Instance.QueryBridgeConfig().Result;

            JToken sent = saved.Single();
            Assert.Equal(new[] { 1, 3 }, sent.Select(c => (int)c["Priority"]));
            Assert.Equal((20, "t1"), ((int)sent[0]["BridgeOrderQuota"], (string)sent[0]["InstTraderId"]));
            Assert.Equal("x1", (string)sent[0]["InstBlackListSettingList"].Single()["BlackListInstId"]);
            // The read values 2 and 7 come from the queryBridgeConfig reply, not from the rows
            // just saved.
            Assert.Equal((2, 7), (read.Single().Priority, read.Single().BridgeOrderQuota));
            MessageBus.RegisterHandler(Svr, "queryBridgeConfig", null);
            Assert.Null(BrokerCEDAServer.Instance.QueryBridgeConfig().Result);
        }
    }
}
