namespace RALMETEC.Broker.Plugin.Model.TransactionDetails
{
    /// <summary>
    /// Adds, renames or deletes a detail institution, using operateType 1, 2 or 3.
    /// </summary>
    public class DetailInstRequestPo
    {
        /// <summary>
        /// 与Trans交易明细版本2 机构Id
        /// </summary>
        public string formatInstId { get; set; }
        /// <summary>
        /// 与Trans交易明细版本2 操作类型Type 1新增 2机构名称修改 3删除
        /// </summary>
        public int operateType { get; set; }
    }
}
