/*
 * Group-setting request: one OperateType applied to every IssueGroup in the list, each with id,
 * name, priority and default flag.
 */
using System.Collections.Generic;

namespace RALMETEC.Broker.Plugin.Model.SendOrderSetting
{
    public class IssueGroupSettingRequest
    {
        /// <summary>
        /// 操作类型 1新增，2编辑，3删除
        /// </summary>
        public int OperateType { get; set; }
        /// <summary>
        /// 自己的分组信息
        /// </summary>
        public List<IssueGroup> GroupInfos { get; set; }
    }
}
