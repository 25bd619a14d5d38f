/*
 * Each member carries Description text. The numbers match EBridgeState only up to 3. Here 4 is
 * 请求已回, but in EBridgeState it is 已成交, so casting between the two enums by value changes the
 * meaning.
 */
using System.ComponentModel;

namespace RALMETEC.Broker.Plugin.Model
{
    public enum ECDBridgeState
    {
        [Description("未知")]
        未知 = 999,

        [Description("待回复")]
        待发送 = 0,

        [Description("待回复")]
        待回复 = 1,

        [Description("已确认")]
        已确认 = 2,

        [Description("已取消")]
        已取消 = 3,

        [Description("请求已回")]
        请求已回 = 4,

        [Description("已发单")]
        已发单 = 5,

        [Description("已成交")]
        已完成 = 6,

        [Description("已转指令")]
        Transferred = 7,
    }

}
