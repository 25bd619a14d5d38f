using RALMETEC.Bill.Plugin.Model;

namespace RALMETEC.Bill.Plugin.Bill
{
    /// <summary>
    /// 授信分组的辅助方法
    /// </summary>
    public static class CreditUtil
    {
        /// <summary>
        /// 分组类型："1" 票据属于某个授信分组，"0" 不属于
        /// </summary>
        public static string GetGrouptype(RalmetecBrokerBillOfferdetail detail)
        {
            return string.IsNullOrEmpty(detail.GroupId) ? "0" : "1";
        }
    }
}
