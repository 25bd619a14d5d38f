/*
 * Lists command kinds with contiguous explicit values from 0 to 45. Only some members carry a
 * Description attribute. Several A/B and Bid/Ofr pairs share the same Description text, so that
 * text alone does not tell which side a command applied to.
 */
using System.ComponentModel;

namespace RALMETEC.Broker.Plugin.Model
{
    public enum ECommandType
    {
        /// <summary>
        /// 默认 is 0 and is also default(ECommandType). The members from here through 修改债券代码 have no
        /// Description attribute.
        /// </summary>
        默认 = 0,
        确认 = 1,
        修改价格 = 2,
        修改数量 = 3,
        修改债券代码 = 4,
        /// <summary>
        /// The Description text differs from the member name 修改返点, so code that reads the attribute
        /// and code that reads the name get different strings.
        /// </summary>
        [Description("修改价格描述")]
        修改返点 = 5,
        修改桥状态 = 6,
        添加桥 = 7,
        修改加桥按钮B状态 = 8,
        修改加桥按钮O状态 = 9,
        删除桥 = 10,
        删除成交单 = 11,
        [Description("修改结算类型")]
        修改结算类型A = 12,
        [Description("修改结算类型")]
        修改结算类型B = 13,
        [Description("修改桥要素")]
        修改桥要素 = 14,
        [Description("修改发给")]
        修改Bid发给 = 15,
        [Description("修改发给")]
        修改Ofr发给 = 16,
        [Description("修改Broker")]
        修改BrokerA = 17,
        [Description("修改Broker")]
        修改BrokerB = 18,
        [Description("修改Trader")]
        修改TraderA = 19,
        [Description("修改Trader")]
        修改TraderB = 20,
        [Description("修改免佣")]
        修改BridgeA是否免佣金 = 21,
        [Description("修改免佣")]
        修改BridgeB是否免佣金 = 22,
        [Description("DCS操作")]
        DCS操作 = 23,
        /// <summary>
        /// A确认 and B确认 map to different texts, 确认 and 全部确认, while A拒绝 and B拒绝 both read 拒绝.
        /// </summary>
        [Description("确认")]
        A确认 = 24,
        [Description("拒绝")]
        A拒绝 = 25,
        [Description("全部确认")]
        B确认 = 26,
        [Description("部分确认")]
        B部分确认 = 27,
        [Description("拒绝")]
        B拒绝 = 28,
        [Description("新意向")]
        新意向 = 29,
        [Description("预约桥")]
        预约桥 = 30,
        [Description("换桥")]
        换桥 = 31,
        [Description("修改ofr和bid发给")]
        修改ofr和bid发给 = 32,
        [Description("换桥预约")]
        换桥预约 = 33,
        [Description("不报市场")]
        InternalTransaction = 34,
        [Description("取消不报市场")]
        NoInternalTransaction = 35,
        [Description("手动发送TraderA成交")]
        ManualSendDealA = 36,
        [Description("手动发送TraderB成交")]
        ManualSendDealB = 37,
        [Description("更新债券代码")]
        UpdateBondCode = 38,
        [Description("修改发给方向")]
        UpdateSendDirection = 39,
        [Description("修改发给渠道")]
        UpdateSendChannel = 40,
        [Description("修改发单人")]
        UpdateIssuer = 41,
        [Description("修改发送备注")]
        UpdateSendRemarks = 42,
        [Description("修改代付费")]
        UpdatePayFee = 43,
        [Description("取消代付费")]
        CancelPayFee = 44,
        [Description("开启发给标准化")]
        OpenSendStandardization = 45,


    }
}
