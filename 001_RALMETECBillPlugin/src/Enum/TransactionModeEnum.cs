using System.ComponentModel;

namespace RALMETEC.Bill.Plugin.Enum
{
    /// <summary>
    /// 成交渠道. The deal slip lists the descriptions in this order; the fourth is its default.
    /// </summary>
    public enum TransactionModeEnum
    {
        [Description("QQ")]
        QQ = 1,
        [Description("QM")]
        QM = 2,
        [Description("微信")]
        WeChat = 3,
        [Description("电话")]
        Phone = 4
    }
}
