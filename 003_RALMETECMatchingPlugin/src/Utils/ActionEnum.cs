namespace RALMETEC.Matching.Plugin.Utils
{
    /// <summary>
    /// 确认单操作码（请求的 Action，也是修改记录的 action）
    /// </summary>
    public enum ActionEnum
    {
        /// <summary>
        /// 查询
        /// </summary>
        INQUIRY = 0,
        /// <summary>
        /// 发送
        /// </summary>
        SEND = 1,
        /// <summary>
        /// 修改
        /// </summary>
        CHANGE = 2
    }
}
