/*
 * Links a deal's ExecId to its order id, with fee strings: one ProxyFee plus separate bid-side and
 * offer-side fees.
 */
namespace RALMETEC.Broker.Plugin.Model.CrossBridge
{
    public class BridgeOrderModel
    {
        public string ExecId { get; set; }

        public string OrderId { get; set; }

        public string ProxyFee { get; set; }

        /// <summary>
        /// 应价方手续费
        /// </summary>
        public string BidProxyFee { get; set; }

        /// <summary>
        /// 报价方手续费
        /// </summary>
        public string OfrProxyFee { get; set; }
    }
}
