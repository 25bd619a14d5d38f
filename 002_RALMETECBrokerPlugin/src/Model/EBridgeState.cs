/*
 * Each member carries its display text in a Description attribute. 未知 is 999, so
 * default(EBridgeState), which is 0, is 待发送 rather than 未知.
 */
using System.ComponentModel;

namespace RALMETEC.Broker.Plugin.Model
{
    public enum EBridgeState
    {
        [Description("未知")]
        未知 = 999,

        [Description("待发送")]
        待发送 = 0,

        [Description("待回复")]
        待回复 = 1,

        [Description("已确认")]
        已确认 = 2,

        [Description("已取消")]
        已取消 = 3,

        [Description("已成交")]
        已成交 = 4,
    }
}
