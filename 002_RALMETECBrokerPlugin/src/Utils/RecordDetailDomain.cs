/*
 * Confirms or rejects a trade for BrokerA or BrokerB: the target status letter picks a command,
 * OrderHelper builds an update request for the order and execution ids, and ChangeOrder sends it.
 */
using System.Collections.Generic;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Model.OperationRecord;

namespace RALMETEC.Broker.Plugin.Utils
{
    /// <summary>
    /// 成交的确认与拒绝
    /// </summary>
    public static class RecordDetailDomain
    {
        /// <summary>
        /// 目标状态对应的操作：E/F 为 BrokerB 确认/拒绝，G/H 为 BrokerA 确认/拒绝
        /// </summary>
        private static readonly Dictionary<string, ECommandType> commands = new Dictionary<string, ECommandType>
        {
            { "E", ECommandType.B确认 },
            { "F", ECommandType.B拒绝 },
            { "G", ECommandType.A确认 },
            { "H", ECommandType.A拒绝 },
        };

        /// <summary>
        /// 把一笔成交改为 status，经修改队列发送
        /// </summary>
        public static void sendOrder(OrderDetailPo o, string status)
        {
            // Any status other than E, F, G or H makes the dictionary indexer throw
            // KeyNotFoundException before a request is built.
            var request = OrderHelper.GetUpdateOrderPoNew(null, commands[status], o.orderId, o.execId);
            request.execOrders[0].orderStatus = status;
            OrderHelper.ChangeOrder(request);
        }
    }
}
