/*
 * Reply to the date query, with confirmations grouped per session in datas.
 */
using System.Collections.Generic;

namespace RALMETEC.Matching.Plugin.Model
{
    /// <summary>
    /// 按日期查询确认单的应答，按Session分组
    /// </summary>
    public class SessionExeOrderReplyPo : BaseReplyPo
    {
        public List<SessionExeOrderModel> datas { get; set; }
    }
}
