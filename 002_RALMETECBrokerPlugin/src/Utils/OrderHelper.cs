/*
 * Sends exec-record updates one at a time through a single blocking queue, builds those update
 * requests, holds the order-flow config pushed by the server and formats settlement text.
 * ChangeOrder and ChangeOrderEx only enqueue closures; nothing is sent until some thread runs
 * HandleOrder, which then blocks on the queue and sends items in the order they were added. The
 * display helpers put the Ofr side (the fields ending in 2) before the Bid side through JoinSides,
 * and WithRemarks appends the remark.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Newtonsoft.Json;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Model.OperationRecord;
using RALMETEC.Frame.Utils;

namespace RALMETEC.Broker.Plugin.Utils
{
    /// <summary>
    /// 成交的修改队列、自动确认规则与结算方式的显示
    /// </summary>
    public static class OrderHelper
    {
        /// <summary>
        /// Holds closures rather than requests, so each entry picks which UpdateExecOrder overload
        /// to call. The collection has no bound, so Add never blocks.
        /// </summary>
        private static readonly BlockingCollection<Func<BaseReplyPo>> orderQueue = new BlockingCollection<Func<BaseReplyPo>>();

        /// <summary>
        /// 订单流程配置(ConfigType.IDCBROKER_ORDER_FLOW)，由配置推送更新
        /// </summary>
        public static RalmetecBrokerOrderFlow OrderFlow { get; set; }

        /// <summary>
        /// 依次发送排队的修改，直到进程结束
        /// </summary>
        public static void HandleOrder()
        {
            // Waits while the queue is empty. Each item is removed as it is taken, so a failed
            // send is logged and not retried.
            foreach (var send in orderQueue.GetConsumingEnumerable())
            {
                try
                {
                    var reply = send();
                    if (reply == null || !reply.IsSuccess())
                    {
                        LogHelper.Warn("UpdateExecOrder failed: " + (reply == null ? "no reply" : reply.Msg));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                }
            }
        }

        public static void ChangeOrder(UpdateOrderRequestPo request)
        {
            // The closure captures the request object, so changes made to it before the worker
            // runs are sent as well.
            orderQueue.Add(() => BrokerCEDAServer.Instance.UpdateExecOrder(request));
        }

        /// <summary>
        /// 多笔订单的修改一次发送
        /// </summary>
        public static void ChangeOrderEx(List<UpdateOrderRequestPo> requests)
        {
            orderQueue.Add(() => BrokerCEDAServer.Instance.UpdateExecOrder(requests));
        }

        /// <summary>
        /// 一笔成交的一个操作；修改交易员时 idbkey 为新交易员
        /// </summary>
        public static UpdateOrderRequestPo GetUpdateOrderPoNew(string idbkey, ECommandType commandType, string orderId, string execId)
        {
            var exec = new UpdateExecOrderPo { execId = execId, commandType = (int)commandType };
            // Only the two trader-change commands read idbkey; any other command ignores it.
            if (commandType == ECommandType.修改TraderA)
            {
                exec.bankAgentIdA = idbkey;
            }
            else if (commandType == ECommandType.修改TraderB)
            {
                exec.bankAgentIdB = idbkey;
            }
            return new UpdateOrderRequestPo { id = orderId, execOrders = new List<UpdateExecOrderPo> { exec } };
        }

        /// <summary>
        /// 结算方式窗口(SettleUIWin)的结果：Ofr、Bid 两侧中结算方式或日期变了的一侧各发一个修改，备注(交换)变了时两侧都发；
        /// A 方出给(IsGVN)时 Ofr 侧为 A 方，否则 Bid 侧为 A 方
        /// </summary>
        public static void ChangeSettle(string orderId, OrderDetailPo o, SettlementPo s)
        {
            // Null and empty remarks count as equal, so they do not cause a send by themselves.
            bool remarks = (s.Remarks ?? "") != (o.remarks ?? "");
            // A null Settle keeps the current type. With IsGVN true the Ofr exec gets 修改结算类型A and
            // the Bid exec gets 修改结算类型B; with IsGVN false it is the other way round.
            var ofr = SettleExec(o, o.IsGVN, s.Settle ?? o.settlementtype2, s.TradeDate, s.SettlementDate, s.Remarks);
            var bid = SettleExec(o, !o.IsGVN, s.BidSettle ?? o.settlementType, s.BidTradeDate, s.BidSettlementDate, s.Remarks);
            var execs = new List<UpdateExecOrderPo>();
            // Example: only the Bid settlement date changed and the remarks are equal, so only bid
            // is queued. If the remarks changed, both are queued even when nothing else differs.
            if (remarks || !SameSettle(ofr, o.settlementtype2, o.dealdate2, o.settlementdate2))
            {
                execs.Add(ofr);
            }
            if (remarks || !SameSettle(bid, o.settlementType, o.dealdate, o.settlementdate))
            {
                execs.Add(bid);
            }
            // Nothing is queued when neither side differs.
            if (execs.Count > 0)
            {
                ChangeOrder(new UpdateOrderRequestPo { id = orderId, execOrders = execs });
            }
        }

        private static UpdateExecOrderPo SettleExec(OrderDetailPo o, bool isA, string settle, string tradeDate, string settlementDate, string remarks)
        {
            // Dashes are removed so that yyyy-MM-dd input matches the yyyyMMdd dates stored on the
            // order; a null date stays null.
            return new UpdateExecOrderPo
            {
                execId = o.execId,
                commandType = (int)(isA ? ECommandType.修改结算类型A : ECommandType.修改结算类型B),
                settlementType = settle,
                dealdate = tradeDate?.Replace("-", ""),
                settlementdate = settlementDate?.Replace("-", ""),
                remarks = remarks
            };
        }

        private static bool SameSettle(UpdateExecOrderPo exec, string settle, string dealdate, string settlementdate)
        {
            // The settlement type is compared exactly, so null and "" differ, while the dates
            // treat null and empty as the same.
            return exec.settlementType == settle && (exec.dealdate ?? "") == (dealdate ?? "") && (exec.settlementdate ?? "") == (settlementdate ?? "");
        }

        public static void SetOrderFlow(ConfigReplyPo config)
        {
            if (config == null || config.param == null)
            {
                return;
            }
            foreach (var param in config.param)
            {
                // Only the order-flow key is read. If several params carry it, the last one wins,
                // and an empty value leaves the previous OrderFlow in place.
                if (ConfigType.IDCBROKER_ORDER_FLOW.Equals(param.paramkey) && !string.IsNullOrEmpty(param.paramvalue))
                {
                    OrderFlow = JsonConvert.DeserializeObject<RalmetecBrokerOrderFlow>(param.paramvalue);
                }
            }
        }

        /// <summary>
        /// BrokerB 确认后 BrokerA 是否自动确认：全部确认与部分确认(成交量小于报价量)各按订单流程配置
        /// </summary>
        public static bool AIsAutoConfirm(OrderDetailPo o)
        {
            var flow = OrderFlow;
            if (flow == null)
            {
                return false;
            }
            // Example: qty 3 and quoteqty 5 read the partially-filled setting. qty 5 and quoteqty
            // 5, or a missing quantity, read the fully-filled setting.
            bool partially = o.qty.HasValue && o.quoteqty.HasValue && o.qty.Value < o.quoteqty.Value;
            // Only the exact lower-case string "true" turns auto-confirm on; "True" or null gives
            // false.
            return "true".Equals(partially ? flow.brokerAAutoConfirm_BrokerBPartiallyFiledConfirm : flow.brokerAAutoConfirm_BrokerBFiledConfirm);
        }

        public static string ShowCodeOrName(OrderDetailPo o)
        {
            // Falls back to the short name when the code is null or empty.
            return string.IsNullOrEmpty(o.goodsCode) ? o.goodsShortName : o.goodsCode;
        }

        /// <summary>
        /// 录入时的结算方式，"Ofr/Bid"，两侧相同时只显示一个
        /// </summary>
        public static string GetDisplaySettle(OrderDetailPo o)
        {
            return JoinSides(o.settlementtype2, o.settlementType);
        }

        /// <summary>
        /// 主界面的结算方式：录入时的结算方式加备注(如交换)
        /// </summary>
        public static string GetDisplaySettleForMain(OrderDetailPo o)
        {
            return WithRemarks(GetDisplaySettle(o), o.remarks);
        }

        /// <summary>
        /// 按交易日与结算日换算成相对今天的结算方式：今天为 "+0"/"+1"，下一交易日为 "明天+0"/"明天+1"，其余为 "MM.dd+0"/"MM.dd+1"
        /// </summary>
        public static string GetHistoryDisplaySettle(OrderDetailPo o)
        {
            return WithRemarks(JoinSides(HistorySettle(o.dealdate2, o.settlementdate2), HistorySettle(o.dealdate, o.settlementdate)), o.remarks);
        }

        /// <summary>
        /// 任一侧的交易日是今天
        /// </summary>
        public static bool TodayReceipt(OrderDetailPo o)
        {
            // Uses server time and yyyyMMdd, the form the order's dates are compared in.
            string today = DateTimeEx.ServerTime.ToString("yyyyMMdd");
            return today.Equals(o.dealdate) || today.Equals(o.dealdate2);
        }

        private static string HistorySettle(string dealDate, string settlementDate)
        {
            // A missing or short date gives an empty side, which JoinSides then drops.
            if (string.IsNullOrEmpty(dealDate) || dealDate.Length < 8)
            {
                return string.Empty;
            }
            string day;
            // While NextDate is still null, no date matches it, and next-day dates fall through to
            // the MM.dd form.
            if (dealDate == DateTimeEx.ServerTime.ToString("yyyyMMdd"))
            {
                day = string.Empty;
            }
            else if (dealDate == ConvertTextHelper.NextDate)
            {
                day = "明天";
            }
            else
            {
                // Characters five to eight of yyyyMMdd become "MM.dd".
                day = dealDate.Substring(4, 2) + "." + dealDate.Substring(6, 2);
            }
            // "+0" only when the settlement date equals the deal date exactly; any other value,
            // including a missing one, gives "+1".
            return day + (dealDate == settlementDate ? "+0" : "+1");
        }

        internal static string JoinSides(string ofr, string bid)
        {
            // Examples: ("+0", "+0") gives "+0", ("+0", "+1") gives "+0/+1", ("+0", null) gives
            // "+0" and (null, null) gives "".
            if (string.IsNullOrEmpty(ofr))
            {
                return bid ?? string.Empty;
            }
            if (string.IsNullOrEmpty(bid) || ofr == bid)
            {
                return ofr;
            }
            return ofr + "/" + bid;
        }

        private static string WithRemarks(string settle, string remarks)
        {
            // Example: "+0/+1" with the remark 交换 becomes "+0/+1 交换".
            return string.IsNullOrEmpty(remarks) ? settle : settle + " " + remarks;
        }
    }
}
