/*
 * Reply that carries a confirmation's change records in datas.
 */
using System.Collections.Generic;

namespace RALMETEC.Matching.Plugin.Model
{
    /// <summary>
    /// 确认单修改记录的应答
    /// </summary>
    public class LogsReplyPo : BaseReplyPo
    {
        public List<LogModel> datas { get; set; }
    }
}
