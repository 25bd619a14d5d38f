/*
 * Lists operation kinds 0 to 13, each with Description text equal to its member name. 未知 is 0, so
 * an unassigned value reads as 未知.
 */
using System.ComponentModel;

namespace RALMETEC.Broker.Plugin.Model
{
    public enum EOperateType
    {
        [Description("未知")]
        未知 = 0,
        [Description("预约桥")]
        预约桥 = 1,
        [Description("添加桥")]
        添加桥 = 2,
        [Description("拒绝")]
        拒绝 = 3,
        [Description("同意")]
        同意 = 4,
        [Description("修改桥要素")]
        修改桥要素 = 5,
        [Description("催ofr前台")]
        催ofr前台 = 6,
        [Description("催bid前台")]
        催bid前台 = 7,
        [Description("标记成交")]
        标记成交 = 8,
        [Description("修改交易要素")]
        修改交易要素 = 9,
        [Description("取消成交")]
        取消成交 = 10,
        /// <summary>
        /// 已发单 (11) and 请求已回 (12) share names with ECDBridgeState members valued 5 and 4, so the
        /// two enums cannot be converted by number.
        /// </summary>
        [Description("已发单")]
        已发单 = 11,
        [Description("请求已回")]
        请求已回 = 12,
        [Description("推送SOR失败")]
        推送SOR失败 = 13
    }
}
