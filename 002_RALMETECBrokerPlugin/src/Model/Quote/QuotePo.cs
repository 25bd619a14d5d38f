/*
 * Models for one broker quote: the price line a broker sends, and the reply, which adds an id to
 * BaseReplyPo's result.
 */
namespace RALMETEC.Broker.Plugin.Model.Quote
{
    /// <summary>
    /// 经纪人报出的一条价格：direction "bid" 或 "ofr"
    /// </summary>
    public class BondBranchQuote
    {
        public string brokerId;
        public string goodsCode;
        public string direction;
        public decimal? price;
        public decimal? volume;
        public string settlementType;
    }

    public class QuotePo : BaseReplyPo
    {
        public string id;
    }
}
