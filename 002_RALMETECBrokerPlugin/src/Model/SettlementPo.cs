/*
 * Carries a settlement choice to and from the settlement window; the Bid-prefixed fields hold a
 * second term with its own dates.
 */
namespace RALMETEC.Broker.Plugin.Model
{
    /// <summary>
    /// 结算方式：Settle 为期限(如 "+1"、"明天+0"、"周三+1"、"03.05+0")，日期为 yyyy-MM-dd
    /// </summary>
    public class SettlementPo
    {
        public bool IsBid;
        /// <summary>
        /// QuoteUI sets this false for terms containing 周 or '.', and for 明天+1.
        /// </summary>
        public bool IsSpot;
        public string Settle;
        public string TradeDate;
        public string SettlementDate;
        public string BidSettle;
        public string BidTradeDate;
        public string BidSettlementDate;
        public string Remarks;
    }
}
