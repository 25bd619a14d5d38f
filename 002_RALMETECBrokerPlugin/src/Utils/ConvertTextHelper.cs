/*
 * Keeps the next trading date in a static string in yyyyMMdd form. GetNextDate asks the server to
 * work out the deal date for the "明天+0" settlement type. The value stays null until a successful
 * reply with data arrives. OrderHelper.HistorySettle compares deal dates with it to print "明天".
 */
using RALMETEC.Broker.Plugin.Model;

namespace RALMETEC.Broker.Plugin.Utils
{
    /// <summary>
    /// 结算方式文字与日期的换算
    /// </summary>
    public static class ConvertTextHelper
    {
        /// <summary>
        /// 下一交易日 yyyyMMdd("明天+0" 的交易日)
        /// </summary>
        public static string NextDate { get; private set; }

        /// <summary>
        /// 向服务端取下一交易日；无应答时保留原值
        /// </summary>
        public static void GetNextDate()
        {
            var reply = BrokerCEDAServer.Instance.CalSettleDate(new CalSettleDateRequestPo { SettlementType = "明天+0" });
            if (reply != null && reply.IsSuccess() && reply.Data != null)
            {
                NextDate = reply.Data.dealDate;
            }
        }
    }
}
