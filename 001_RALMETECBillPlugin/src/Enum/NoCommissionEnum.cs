using System.ComponentModel;

namespace RALMETEC.Bill.Plugin.Enum
{
    /// <summary>
    /// 免佣原因. The deal slip lists the descriptions in this order: the fourth is its default
    /// and the seventh (其他) asks for the reason as free text.
    /// </summary>
    public enum NoCommissionEnum
    {
        [Description("新客户首单")]
        FirstDeal = 1,
        [Description("优惠活动")]
        Promotion = 2,
        [Description("客户协议免佣")]
        Agreement = 3,
        [Description("同业互免")]
        Mutual = 4,
        [Description("补单")]
        Supplement = 5,
        [Description("过桥")]
        Bridge = 6,
        [Description("其他")]
        Other = 7
    }
}
