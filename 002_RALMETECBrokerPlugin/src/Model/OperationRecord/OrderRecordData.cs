/*
 * Flattens one execution, together with its order's id and creation time, into a row of the
 * operation record list.
 */
using RALMETEC.Frame.Utils;

namespace RALMETEC.Broker.Plugin.Model.OperationRecord
{
    /// <summary>
    /// 操作记录列表中的一行(一笔成交)
    /// </summary>
    public class OrderRecordData
    {
        public string OrderId { get; set; }
        public string ExecId { get; set; }
        public string BrokerIdA { get; set; }
        public string BrokerIdB { get; set; }
        public string OrderStatus { get; set; }
        /// <summary>
        /// 订单创建时间 yyyy-MM-dd HH:mm:ss
        /// </summary>
        public string CreateTime { get; set; }

        public OrderRecordData(OrderPo order, OrderDetailPo detail)
        {
            OrderId = order.id;
            ExecId = detail.execId;
            BrokerIdA = detail.brokerIdA;
            BrokerIdB = detail.brokerIdB;
            // A missing status shows as an empty string rather than null.
            OrderStatus = detail.orderStatus ?? string.Empty;
            // The millisecond timestamp is converted by DateTimeEx.GetDatetime and formatted to
            // the second. An order without one gets an empty column.
            CreateTime = order.createTime.HasValue ? DateTimeEx.GetDatetime(order.createTime.Value).ToString("yyyy-MM-dd HH:mm:ss") : string.Empty;
        }
    }
}
