/*
 * Extends BaseReplyPo with a total count and a list of OrderDetailPo records.
 */
using System.Collections.Generic;

namespace RALMETEC.Broker.Plugin.Model
{
    public class HisOrderReplyPo : BaseReplyPo
    {
        public int total;
        public List<OrderDetailPo> data;
    }
}
