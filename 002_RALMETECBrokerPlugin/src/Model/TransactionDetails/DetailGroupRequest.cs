namespace RALMETEC.Broker.Plugin.Model.TransactionDetails
{
    /// <summary>
    /// Adds, edits or deletes a detail group. With an empty group ID the group is created from the
    /// name.
    /// </summary>
    public class DetailGroupRequest
    {
        /// <summary>
        /// 与Trans交易明细版本2 操作类型Type 1新增 2修改 3删除
        /// </summary>
        public int operateType { get; set; }
        /// <summary>
        /// 机构Id
        /// </summary>
        public string formatInstId { get; set; }
        /// <summary>
        /// 组Id formatGroupId为空时，则是根据formatGroupName创建组
        /// </summary>
        public string formatGroupId { get; set; }
        /// <summary>
        /// 组名称
        /// </summary>
        public string formatGroupName { get; set; }
    }
}
