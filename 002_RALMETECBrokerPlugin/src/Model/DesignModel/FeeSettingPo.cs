/*
 * Describes fee tiers by remaining term. The reply returns them in Data, and the request sends a
 * tier list for the proxy institution given by proxyInstId.
 */
using System.Collections.Generic;

namespace RALMETEC.Broker.Plugin.Model.DesignModel
{
    /// <summary>
    /// 代付费：剩余期限 termStart 至 termEnd(如 "3M"、"1Y")的费用
    /// </summary>
    public class FeeSettingInfo
    {
        public string termStart { get; set; }
        public string termEnd { get; set; }
        /// <summary>
        /// Kept as text exactly as exchanged with the server.
        /// </summary>
        public string fee { get; set; }
    }

    public class FeeSettingReplyPo : BaseReplyPo
    {
        public List<FeeSettingInfo> Data;
    }

    public class FeeSettingRequestPo
    {
        public string proxyInstId { get; set; }
        public List<FeeSettingInfo> datas { get; set; }
    }
}
