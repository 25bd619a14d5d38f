namespace RALMETEC.Bill.Plugin.Enum
{
    /// <summary>
    /// 报价审核操作, sent as its number. Confirm and Ignore have the numbers of the statuses they
    /// lead to (1 已确认, 2 已忽略).
    /// </summary>
    public enum QuoteAuditEnum
    {
        Confirm = 1,
        Ignore = 2,
        Edit = 3
    }
}
