/*
 * Tests what a single order leg sends through the order loop. Sent() answers updateExecOrder and
 * queues the one request it receives, then returns it as JSON once the loop has sent it. One test
 * checks that a settlement change names only the side that changed. The other checks that a
 * confirm of a leg from the loaded cache carries its order's id.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Ats.Foundation.Message;
using Newtonsoft.Json.Linq;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Utils;
using RALMETEC.Frame.Utils;
using Xunit;

namespace RALMETEC.Tests.Broker
{
    /// <summary>What an order leg sends: its settlement change and its confirm, through the order loop.</summary>
    [Collection("bus")]
    public class OrderLegTests : IDisposable
    {
        private readonly SharedState state = new SharedState();

        public OrderLegTests()
        {
            LocalEnv.UserInfo = new UserInfo { UserId = "1001", SessionID = "s1" };
        }

        public void Dispose()
        {
            state.Dispose();
        }

        /// <summary>Plays the server's updateExecOrder: returns the one request that send makes.</summary>
        private JToken Sent(System.Action send)
        {
            // A blocking collection lets the test thread wait for the request, which the loop
            // posts from another thread.
            var sent = new BlockingCollection<JToken>();
            state.Serve("BrokerSvr", "updateExecOrder", r => { sent.Add(JToken.Parse(r)); return "{\"Code\":\"0000\"}"; });
            using (new OrderLoop())
            {
                send();
                // TryTake waits up to five seconds and fails the test if no request comes.
                Assert.True(sent.TryTake(out var request, 5000));
                return request;
            }
        }

        [Fact]
        public void SettlementChangeGoesOutForTheSideThatChanged()
        {
            // A gives (GVN): the Ofr side is A's, so a change of the Bid side is 修改结算类型B.
            var leg = new OrderDetailPo
            {
                execId = "e1", IsGVN = true,
                settlementtype2 = "+1", dealdate2 = "20240305", settlementdate2 = "20240306",
                settlementType = "+1", dealdate = "20240305", settlementdate = "20240306"
            };
            // The Ofr values equal the leg's own. Only the Bid side changes, so only the B command
            // is expected.
            var settlement = new SettlementPo
            {
                Settle = "+1", TradeDate = "2024-03-05", SettlementDate = "2024-03-06",
                BidSettle = "明天+0", BidTradeDate = "2024-03-06", BidSettlementDate = "2024-03-06", Remarks = ""
            };

            var request = Sent(() => OrderHelper.ChangeSettle("o1", leg, settlement));

            Assert.Equal("o1", (string)request["id"]);
            var exec = request["execOrders"].Single();
            Assert.Equal((int)ECommandType.修改结算类型B, (int)exec["commandType"]);
            Assert.Equal("e1", (string)exec["execId"]);
            Assert.Equal("明天+0", (string)exec["settlementType"]);
            // The dashed BidTradeDate goes out without dashes as dealdate.
            Assert.Equal("20240306", (string)exec["dealdate"]);
        }

        [Fact]
        public void ConfirmOfALoadedLegCarriesItsOrdersId()
        {
            state.Serve("BrokerSvr", "queryOrders", r => MsgHelper.Serializer(new OrderReplyPo
            {
                Code = "0000",
                datas = new List<OrderPo> { new OrderPo { id = "o7", execOrders = new List<OrderDetailPo> { new OrderDetailPo { execId = "e7", orderStatus = "0" } } } }
            }));
            OrderHandler.Instance.Load();
            // The leg comes from the loaded cache and has no orderId of its own.
            var leg = OrderHandler.Instance.GetAllOrder(false).Single(o => o.id == "o7").execOrders.Single();

            var request = Sent(() => RecordDetailDomain.sendOrder(leg, "E"));

            Assert.Equal("o7", (string)request["id"]);
            // Status "E" goes out with command B确认, while "G" gave A确认 in OrderHelperTests.
            Assert.Equal((int)ECommandType.B确认, (int)request["execOrders"][0]["commandType"]);
        }
    }
}
