/*
 * Request fields for an institution id and an institution trader id.
 */
namespace RALMETEC.Broker.Plugin.Model.CrossBridge
{
    public class BridgeReviewsRequestPo
    {
        public string inst_id;

        public string inst_trade_id;
    }
}
