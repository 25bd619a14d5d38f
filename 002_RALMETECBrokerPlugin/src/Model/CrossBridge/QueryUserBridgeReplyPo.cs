/*
 * Reply whose Data field holds a list of UserBridge entries.
 */
using System.Collections.Generic;

namespace RALMETEC.Broker.Plugin.Model.CrossBridge
{
    public class QueryUserBridgeReplyPo : BaseReplyPo
    {
        public List<UserBridge> Data;
    }
}
