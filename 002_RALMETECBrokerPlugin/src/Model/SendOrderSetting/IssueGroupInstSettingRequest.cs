using System.Collections.Generic;

namespace RALMETEC.Broker.Plugin.Model.SendOrderSetting
{
    /// <summary>
    /// OperateType 1 transfers and 2 deletes the listed institutions for the group.
    /// </summary>
    public class IssueGroupInstSettingRequest
    {
        /// <summary>
        /// 操作类型：1让渡 2删除
        /// </summary>
        public int OperateType { get; set; }
        /// <summary>
        /// 组Id
        /// </summary>
        public string GroupId { get; set; }
        /// <summary>
        /// Idb机构Id集合
        /// </summary>
        public List<string> InstIdList { get; set; }
    }
}
