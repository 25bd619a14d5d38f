using System.Collections.Generic;

namespace RALMETEC.Broker.Plugin.Model.TransactionDetails
{
    /// <summary>
    /// Reply holding the tree institution → groups → traders.
    /// </summary>
    public class InstGroupModel : BaseReplyPo
    {
        public List<InstGroupInfo> formatInfos { get; set; }


    }

    /// <summary>
    /// One institution with its groups; each group repeats formatInstId so it can stand on its own.
    /// </summary>
    public class InstGroupInfo
    {
        /// <summary>
        /// 与Trans交易明细版本2 机构Id
        /// </summary>
        public string formatInstId { get; set; }
        /// <summary>
        /// 与Trans交易明细版本2 机构名称
        /// </summary>
        public string formatInstName { get; set; }
        /// <summary>
        /// 与Trans交易明细版本2组集合信息
        /// </summary>
        public List<GroupInfo> groupInfos { get; set; }

    }

    /// <summary>
    /// defaultFlag is text, "T" or "F", not a bool, so compare it as a string.
    /// </summary>
    public class GroupInfo
    {
        /// <summary>
        /// 与Trans交易明细版本2 机构Id
        /// </summary>
        public string formatInstId { get; set; }
        /// <summary>
        /// 与Trans交易明细版本2 组Id
        /// </summary>
        public string formatGroupId { get; set; }
        /// <summary>
        /// 与Trans交易明细版本2 组名称
        /// </summary>
        public string formatGroupName { get; set; }
        /// <summary>
        /// 是否默认组T或F
        /// </summary>
        public string defaultFlag { get; set; }
        /// <summary>
        /// 与Trans交易明细版本2 用户集合信息
        /// </summary>
        public List<TraderInfo> traderInfos { get; set; }

    }

    /// <summary>
    /// A trader inside a group; formatGroupId links back to the owning group.
    /// </summary>
    public class TraderInfo
    {
        /// <summary>
        /// 与Trans交易明细版本2 组Id
        /// </summary>
        public string formatGroupId { get; set; }
        /// <summary>
        /// 与Trans交易明细版本2 用户Id
        /// </summary>
        public string formatTraderId { get; set; }
        /// <summary>
        /// 与Trans交易明细版本2 用户名称
        /// </summary>
        public string formatTraderName { get; set; }
    }
}
