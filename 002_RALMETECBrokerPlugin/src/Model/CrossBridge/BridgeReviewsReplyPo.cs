/*
 * Reply listing reserve-bridge review records, with a separate totalSize count.
 */
using System.Collections.Generic;

namespace RALMETEC.Broker.Plugin.Model.CrossBridge
{
    public class BridgeReviewsReplyPo : BaseReplyPo
    {
        public List<BridgeReserveReviews> datas;

        public int totalSize;
    }
}
