/*
 * Request and reply for the issue-order settings lookup. A request gives a numeric query type with
 * the group or institution to narrow by. The reply returns groups, institutions or institution
 * traders in three separate lists.
 */
using System.Collections.Generic;

namespace RALMETEC.Broker.Plugin.Model.SendOrderSetting
{
    /// <summary>
    /// 机构交易员的发单设置：发单人与交易所联系人及其 QQ
    /// </summary>
    public class IssueInstTrader
    {
        public string InstId { get; set; }
        public string InstTraderId { get; set; }
        public string InstTraderName { get; set; }
        public string InstIssueId { get; set; }
        public string InstExchangeContactsId { get; set; }
        public string InstExchangeContactsName { get; set; }
        public string InstExchangeContactsQQ { get; set; }
    }

    /// <summary>
    /// QueryType 见 QueryType：发单组、组内机构、机构的交易员
    /// </summary>
    public class QueryIssueInstRequest
    {
        public int QueryType { get; set; }
        public string GroupId { get; set; }
        public string InstId { get; set; }
    }

    public class QueryIssueInstReply : BaseReplyPo
    {
        /// <summary>
        /// None of the three lists is initialized here, so each stays null unless the reply sets
        /// it.
        /// </summary>
        public List<IssueGroup> GroupInfos { get; set; }
        public List<IssueInst> InstInfos { get; set; }
        public List<IssueInstTrader> InstTraders { get; set; }
    }
}
