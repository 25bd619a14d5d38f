/*
 * Reply adding a public bridgeId field to the inherited BaseReplyPo members.
 */
namespace RALMETEC.Broker.Plugin.Model.CrossBridge
{
    public class UserBridgeChangeReplyPo : BaseReplyPo
    {
        /// <summary>
        /// 通道ID，申请时不传
        /// </summary>
        public string bridgeId;
    }
}
