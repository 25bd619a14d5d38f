using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ats.Foundation.Message;
using Newtonsoft.Json.Linq;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Utils;
using RALMETEC.Frame.Utils;
using Xunit;

namespace RALMETEC.Tests.Broker
{
    [Collection("bus")]
    public class OrderHelperTests
    {
        private static readonly string Today = DateTimeEx.ServerTime.ToString("yyyyMMdd");
        private static readonly string Later = DateTimeEx.ServerTime.AddDays(10).ToString("yyyyMMdd");

        [Theory]
        [InlineData("true", "false", 3000, 3000, true)]
        [InlineData("false", "true", 3000, 3000, false)]
        [InlineData("false", "true", 1000, 3000, true)]
        [InlineData("true", "false", 1000, 3000, false)]
        [InlineData(null, null, 3000, 3000, false)]
        public void BrokerAConfirmsAutomaticallyAsTheOrderFlowSays(string whenFull, string whenPartial, int qty, int quoteQty, bool expected)
        {
            var flow = new RalmetecBrokerOrderFlow { brokerAAutoConfirm_BrokerBFiledConfirm = whenFull, brokerAAutoConfirm_BrokerBPartiallyFiledConfirm = whenPartial };
            OrderHelper.SetOrderFlow(new ConfigReplyPo { param = new List<ConfigModel> { new ConfigModel { paramkey = ConfigType.IDCBROKER_ORDER_FLOW, paramvalue = MsgHelper.Serializer(flow) } } });

            Assert.Equal(expected, OrderHelper.AIsAutoConfirm(new OrderDetailPo { qty = qty, quoteqty = quoteQty }));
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
            OrderHelper.OrderFlow = null;
            MessageBus.RegisterHandler("BrokerSvr", "queryOrders", r => null);

            OrderHandler.Instance.Load();

            Assert.Equal("true", OrderHelper.OrderFlow.brokerAAutoConfirm_BrokerBFiledConfirm);
        }

        [Theory]
        [InlineData("+1", "+1", null, "+1")]
        [InlineData("+1", "明天+0", null, "+1/明天+0")]
        [InlineData(null, "+0", null, "+0")]
        [InlineData("周三+1", "周三+1", "交换", "周三+1 交换")]
        public void MainScreenShowsTheTypedSettlementOfrSlashBid(string ofr, string bid, string remarks, string expected)
        {
            Assert.Equal(expected, OrderHelper.GetDisplaySettleForMain(new OrderDetailPo { settlementtype2 = ofr, settlementType = bid, remarks = remarks }));
        }

        [Fact]
        public void HistorySettlementIsCountedFromTheDatesAgainstToday()
        {
            string tomorrow = DateTimeEx.ServerTime.AddDays(1).ToString("yyyyMMdd");
            MessageBus.RegisterHandler("BrokerSvr", "calSettleDate", r => MsgHelper.Serializer(new CalSettleDateReplyPo { Code = "0000", Data = new CalSettleDatePo { dealDate = tomorrow } }));
            ConvertTextHelper.GetNextDate();

            var sameDay = new OrderDetailPo { dealdate2 = Today, settlementdate2 = Today, dealdate = Today, settlementdate = Today };
            var mixed = new OrderDetailPo { dealdate2 = Today, settlementdate2 = tomorrow, dealdate = tomorrow, settlementdate = tomorrow };
            var later = new OrderDetailPo { dealdate2 = Later, settlementdate2 = Later, dealdate = Later, settlementdate = Later };

            Assert.Equal("+0", OrderHelper.GetHistoryDisplaySettle(sameDay));
            Assert.Equal("+1/明天+0", OrderHelper.GetHistoryDisplaySettle(mixed));
            Assert.Equal(Later.Substring(4, 2) + "." + Later.Substring(6, 2) + "+0", OrderHelper.GetHistoryDisplaySettle(later));
            Assert.True(OrderHelper.TodayReceipt(mixed));
            Assert.False(OrderHelper.TodayReceipt(later));
        }

        [Fact]
        public void QueuedChangesAreSentInOrderByTheOrderLoop()
        {
            var sent = new List<JToken>();
            var twoSent = new CountdownEvent(2);
            MessageBus.RegisterHandler("BrokerSvr", "updateExecOrder", r => { sent.Add(JToken.Parse(r)); twoSent.Signal(); return "{\"Code\":\"0000\"}"; });
            MessageBus.RegisterHandler("BrokerSvr", "updateExecOrders", r => { sent.Add(JToken.Parse(r)); twoSent.Signal(); return "{\"Code\":\"0000\"}"; });
            Task.Factory.StartNew(OrderHelper.HandleOrder, TaskCreationOptions.LongRunning);

            RecordDetailDomain.sendOrder(new OrderDetailPo { orderId = "o1", execId = "e1" }, "G");
            OrderHelper.ChangeOrderEx(new List<RALMETEC.Broker.Plugin.Model.OperationRecord.UpdateOrderRequestPo> { OrderHelper.GetUpdateOrderPoNew("t9", ECommandType.修改TraderA, "o2", "e2") });

            Assert.True(twoSent.Wait(5000));
            var confirm = sent[0]["execOrders"][0];
            Assert.Equal("o1", (string)sent[0]["id"]);
            Assert.Equal((int)ECommandType.A确认, (int)confirm["commandType"]);
            Assert.Equal("G", (string)confirm["orderStatus"]);
            var trader = sent[1][0]["execOrders"][0];
            Assert.Equal((int)ECommandType.修改TraderA, (int)trader["commandType"]);
            Assert.Equal("t9", (string)trader["bankAgentIdA"]);
        }
    }
}
