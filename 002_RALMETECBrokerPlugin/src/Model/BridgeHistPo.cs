/*
 * A request naming one bridge by borderID, and a reply that adds that bridge's history entries as
 * BridgeHisPo items to the common reply fields.
 */
using System.Collections.Generic;

namespace RALMETEC.Broker.Plugin.Model
{
    /// <summary>
    /// 一个桥的状态变更历史
    /// </summary>
    public class BridgeHistRequestPo
    {
        public string borderID;
    }

    public class BridgeHistReplyPo : BaseReplyPo
    {
        public List<BridgeHisPo> datas;
    }
}
