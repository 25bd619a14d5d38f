using System.Collections.Generic;

namespace RALMETEC.Broker.Plugin.Model.TransactionDetails
{
    /// <summary>
    /// Adds, edits or deletes traders. The trader list is required for types 1 and 3, and the group
    /// ID only for type 1.
    /// </summary>
    public class DetailTraderRequest
    {
        /// <summary>
        /// 依Trans交易明细版本2 操作类型Type 1新增 2修改 3删除
        /// </summary>
        public int operateType { get; set; }
        /// <summary>
        /// 用户ID集合信息 operateType为1或3时，必填；操作失败时，Data返回失败用户ID集合
        /// </summary>
        public List<string> formatTraderIdList { get; set; }
        /// <summary>
        /// 组Id operateType为1时，必填 其余修改和删除不必传操作；修改和删除Trader本身会根据组ID去修改或删除
        /// </summary>
        public string formatGroupId { get; set; }
    }
}
