using System.Collections.Generic;

namespace RALMETEC.Broker.Plugin.Model.CrossBridge
{
    /// <summary>
    /// Per institution trader bridge settings: priority, order quota and the institutions
    /// blacklisted for bridging.
    /// </summary>
    public class BridgeConfigInfo
    {
        /// <summary>
        /// 机构与机构交易员优先级配置
        ///  0:特优先 1:优先 2:次优先 3:非优先
        /// </summary>
        public int Priority { get; set; }

        /// <summary>
        /// 机构Id
        /// </summary>
        public string InstId { get; set; }

        /// <summary>
        /// 机构名称
        /// </summary>
        public string InstName { get; set; }

        /// <summary>
        /// 机构交易员Id
        /// </summary>
        public string InstTraderId { get; set; }

        /// <summary>
        /// 机构交易员名称
        /// </summary>
        public string InstTraderName { get; set; }

        /// <summary>
        /// 需要桥接的人的桥接总量
        /// </summary>
        public int BridgeOrderQuota { get; set; }

        /// <summary>
        /// 机构黑名单配置
        /// </summary>
        public List<BlackListInstitution> InstBlackListSettingList { get; set; }
    }

    /// <summary>
    /// One blacklist entry linking a bridge institution trader to an institution they will not be
    /// bridged with; Seq gives display order.
    /// </summary>
    public class BlackListInstitution
    {
        /// <summary>
        /// 桥接机构Id
        /// </summary>
        public string BridgeInstId { get; set; }

        /// <summary>
        /// 桥接机构交易员Id
        /// </summary>
        public string BridgeInstTraderId { get; set; }

        /// <summary>
        /// 黑名单机构名称
        /// </summary>
        public string BlackListInstName { get; set; }

        /// <summary>
        /// 黑名单机构Id
        /// </summary>
        public string BlackListInstId { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        public int Seq { get; set; }
    }

    /// <summary>
    /// Settings reply; datas is a public field, and total is reported separately from its count.
    /// </summary>
    public class BridgeConfigInfoResponse : BaseReplyPo
    {
        public List<BridgeConfigInfo> datas;

        public int total { get; set; }
    }
}
