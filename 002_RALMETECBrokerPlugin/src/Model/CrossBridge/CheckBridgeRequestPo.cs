/*
 * Request pairing a review id with an institution and a trader id.
 */
namespace RALMETEC.Broker.Plugin.Model.CrossBridge
{
    public class CheckBridgeRequestPo
    {
        public string reviewid;

        public string inst_id;

        public string inst_trade_id;
    }
}
