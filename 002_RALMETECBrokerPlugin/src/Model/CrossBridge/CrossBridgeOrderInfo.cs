/*
 * Describes one cross-bridge order: its order and executed-order ids, its sequence number, the two
 * brokers' names and the order text.
 */
namespace RALMETEC.Broker.Plugin.Model.CrossBridge
{
    /// <summary>
    /// 跨桥接成交单信息
    /// </summary>
    public class CrossBridgeOrderInfo
    {
        public string OrderId { get; set; }
        public string ExecuteOrderId { get; set; }
        public int OrderSeq { get; set; }
        public string BrokerAName { get; set; }

        public string BrokerBName { get; set; }

        public string OrderText { get; set; }
    }
}
