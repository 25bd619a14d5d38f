/*
 * Tests OrderHelper's rules and texts. The order flow comes from a config entry and decides when
 * broker A's confirm is automatic. Settlement texts for the main and history screens are built
 * from the Ofr and Bid dates and types. Queued changes are sent to the server in the order they
 * were queued. The history test reads the server clock and restores ConvertTextHelper.NextDate
 * when it is done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Ats.Foundation.Message;
using Newtonsoft.Json.Linq;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Utils;
using RALMETEC.Frame.Utils;
using Xunit;

namespace RALMETEC.Tests.Broker
{
    [Collection("bus")]
    public class OrderHelperTests : IDisposable
    {
        private readonly SharedState state = new SharedState();

        public void Dispose()
        {
            state.Dispose();
        }

        [Theory]
        [InlineData(3000, true)]  // filled in full
        [InlineData(1000, false)] // partly filled
        public void BrokerAConfirmsAutomaticallyAsTheOrderFlowSays(int qty, bool expected)
        {
            // With qty equal to quoteqty (3000) the deal counts as fully filled and reads the
            // FiledConfirm flag ("true"). At 1000 it counts as partly filled and reads the
            // PartiallyFiledConfirm flag ("false").
            var flow = new RalmetecBrokerOrderFlow { brokerAAutoConfirm_BrokerBFiledConfirm = "true", brokerAAutoConfirm_BrokerBPartiallyFiledConfirm = "false" };
            // The flow travels as JSON text in the paramvalue of the config entry keyed
            // IDCBROKER_ORDER_FLOW.
            OrderHelper.SetOrderFlow(new ConfigReplyPo { param = new List<ConfigModel> { new ConfigModel { paramkey = ConfigType.IDCBROKER_ORDER_FLOW, paramvalue = MsgHelper.Serializer(flow) } } });

            Assert.Equal(expected, OrderHelper.AIsAutoConfirm(new OrderDetailPo { qty = qty, quoteqty = 3000 }));
        }

        [Fact]
        public void OrderFlowComesWithTheConfigPushOfTheOrderLoad()
        {
            var server = BrokerCEDAServer.Instance;
            var flow = new RalmetecBrokerOrderFlow { brokerAAutoConfirm_BrokerBFiledConfirm = "true" };
            MessageBus.Publish(server.Topic_Prefix_Config + ConfigType.IDCBROKER_ORDER_FLOW, new ConfigReplyPo
            {
                param = new List<ConfigModel> { new ConfigModel { paramkey = ConfigType.IDCBROKER_ORDER_FLOW, paramvalue = MsgHelper.Serializer(flow) } }
            });
            // The flow is cleared after the publish, so the value checked below can only have been
            // set during Load.
            OrderHelper.OrderFlow = null;

            OrderHandler.Instance.Load();

            Assert.Equal("true", OrderHelper.OrderFlow.brokerAAutoConfirm_BrokerBFiledConfirm);
        }

        [Theory]
        [InlineData("+1", "明天+0", null, "+1/明天+0")]
        [InlineData(null, "+0", null, "+0")]
        [InlineData("周三+1", "周三+1", "交换", "周三+1 交换")]
        public void MainScreenShowsTheTypedSettlementOfrSlashBid(string ofr, string bid, string remarks, string expected)
        {
            // A given Ofr type is joined to the Bid type with a slash; a null Ofr type shows the
            // Bid type alone; equal types are shown once, followed by the remarks after a space.
            Assert.Equal(expected, OrderHelper.GetDisplaySettleForMain(new OrderDetailPo { settlementtype2 = ofr, settlementType = bid, remarks = remarks }));
        }

        [Fact]
        public void TypedSettlementTakesASingleDigitMonth()
        {
            // A single-digit month is kept as written rather than padded.
            Assert.Equal("9.11+1", RALMETEC.Broker.Plugin.UI.UnderLineExec.CreditUnderlineExecRule.Instance.AnalysisSettle("9.11+1"));
        }

        [Fact]
        public void HistorySettlementIsCountedFromTheDatesAgainstToday()
        {
            // The lambda below captures tomorrow, so calSettleDate answers with whatever tomorrow
            // holds when GetNextDate runs.
            string nextDate = ConvertTextHelper.NextDate, today, tomorrow = null, later;
            state.Serve("BrokerSvr", "calSettleDate", r => MsgHelper.Serializer(new CalSettleDateReplyPo { Code = "0000", Data = new CalSettleDatePo { dealDate = tomorrow } }));
            (string, string, string, bool, bool) shown;
            do // again if the day turned while the code read the clock
            {
                DateTime now = DateTimeEx.ServerTime;
                (today, tomorrow, later) = (now.ToString("yyyyMMdd"), now.AddDays(1).ToString("yyyyMMdd"), now.AddDays(10).ToString("yyyyMMdd"));
                // Refreshes NextDate from the calSettleDate reply, which here is tomorrow.
                ConvertTextHelper.GetNextDate();
                var sameDay = new OrderDetailPo { dealdate2 = today, settlementdate2 = today, dealdate = today, settlementdate = today };
                var mixed = new OrderDetailPo { dealdate2 = today, settlementdate2 = tomorrow, dealdate = tomorrow, settlementdate = tomorrow };
                var laterDay = new OrderDetailPo { dealdate2 = later, settlementdate2 = later, dealdate = later, settlementdate = later };
                // Same-day dates show "+0". Dates of today and tomorrow show "+1/明天+0". A later
                // day shows month.day from its yyyyMMdd text plus "+0". TodayReceipt holds for the
                // mixed leg only.
                shown = (OrderHelper.GetHistoryDisplaySettle(sameDay), OrderHelper.GetHistoryDisplaySettle(mixed), OrderHelper.GetHistoryDisplaySettle(laterDay), OrderHelper.TodayReceipt(mixed), OrderHelper.TodayReceipt(laterDay));
            }
            while (today != DateTimeEx.ServerTime.ToString("yyyyMMdd"));
            // Sets the reply back to the saved value so the next GetNextDate restores NextDate.
            tomorrow = nextDate;
            ConvertTextHelper.GetNextDate(); // puts NextDate back

            Assert.Equal(("+0", "+1/明天+0", later.Substring(4, 2) + "." + later.Substring(6, 2) + "+0", true, false), shown);
        }

        [Fact]
        public void QueuedChangesAreSentInOrderByTheOrderLoop()
        {
            var sent = new List<JToken>();
            var twoSent = new CountdownEvent(2);
            // sendOrder posts one order to updateExecOrder, while ChangeOrderEx posts a list to
            // updateExecOrders. Each reply signals the counter.
            state.Serve("BrokerSvr", "updateExecOrder", r => { sent.Add(JToken.Parse(r)); twoSent.Signal(); return "{\"Code\":\"0000\"}"; });
            state.Serve("BrokerSvr", "updateExecOrders", r => { sent.Add(JToken.Parse(r)); twoSent.Signal(); return "{\"Code\":\"0000\"}"; });
            using (new OrderLoop())
            {
                RecordDetailDomain.sendOrder(new OrderDetailPo { orderId = "o1", execId = "e1" }, "G");
                OrderHelper.ChangeOrderEx(new List<RALMETEC.Broker.Plugin.Model.OperationRecord.UpdateOrderRequestPo> { OrderHelper.GetUpdateOrderPoNew("t9", ECommandType.修改TraderA, "o2", "e2") });
                Assert.True(twoSent.Wait(5000));
            }
            // The confirm was queued first and is expected first, so sent[0] is the single order.
            // Status "G" goes out with command A确认.
            var confirm = sent[0]["execOrders"][0];
            Assert.Equal("o1", (string)sent[0]["id"]);
            Assert.Equal((int)ECommandType.A确认, (int)confirm["commandType"]);
            Assert.Equal("G", (string)confirm["orderStatus"]);
            // The batch request is a JSON array, so its first order is sent[1][0].
            var trader = sent[1][0]["execOrders"][0];
            Assert.Equal((int)ECommandType.修改TraderA, (int)trader["commandType"]);
            Assert.Equal("t9", (string)trader["bankAgentIdA"]);
        }
    }
}
