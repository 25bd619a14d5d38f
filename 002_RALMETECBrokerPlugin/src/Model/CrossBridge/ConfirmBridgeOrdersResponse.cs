/*
 * Reply to a bridge confirmation, listing as ints the Seq values that failed.
 */
using System.Collections.Generic;

namespace RALMETEC.Broker.Plugin.Model.CrossBridge
{
    public class ConfirmBridgeOrdersResponse : BaseReplyPo
    {
        /// <summary>
        /// 确认桥接返回的Seq列表
        /// </summary>
        public List<int> FailSeqList { get; set; }
    }
}
