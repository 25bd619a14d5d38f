/*
 * Request carrying only brokerId, a public field rather than a property.
 */
namespace RALMETEC.Broker.Plugin.Model.CrossBridge
{
    public class QueryUserBridgeRequestPo
    {
        public string brokerId;
    }
}
