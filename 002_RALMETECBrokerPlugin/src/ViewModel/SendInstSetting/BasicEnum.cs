namespace RALMETEC.Broker.Plugin.ViewModel.SendInstSetting
{
    /// <summary>
    /// Operation codes start at 1, so 0 matches no member.
    /// </summary>
    public enum OperateType
    {
        /// <summary>
        /// 添加
        /// </summary>
        Add = 1,

        /// <summary>
        /// 删除
        /// </summary>
        Delete = 2,

        /// <summary>
        /// 更新组信息
        /// </summary>
        UpdateGroupInfo = 3,

        /// <summary>
        /// 更新优先级
        /// </summary>
        UpdatePriority =4,

    }
    /// <summary>
    /// Query kinds start at 1, so 0 matches no member.
    /// </summary>
    public enum QueryType
    {
        /// <summary>
        /// 发单组查询
        /// </summary>
        GroupSearch = 1,

        /// <summary>
        /// 发单组交易员查询
        /// </summary>
        InstSearch = 2,


        /// <summary>
        /// 发单组机构对应交易员查询
        /// </summary>
        InstTraderSearch = 3,

        /// <summary>
        /// 全部机构查询
        /// </summary>
        InstOfGroup = 4,

    }
}
