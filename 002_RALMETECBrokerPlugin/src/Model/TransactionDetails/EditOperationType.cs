namespace RALMETEC.Broker.Plugin.Model.TransactionDetails
{
    /// <summary>
    /// 机构分组的操作：1新增 2修改 3删除
    /// </summary>
    public enum EditOperationType
    {
        Add = 1,
        Edit = 2,
        Delete = 3,
    }
}
