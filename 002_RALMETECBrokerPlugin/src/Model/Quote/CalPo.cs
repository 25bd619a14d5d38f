/*
 * CalReq sends a bond code, a yield and a settlement date; CalPo returns net price, full price and
 * accrued interest, each of which may be null.
 */
namespace RALMETEC.Broker.Plugin.Model.Quote
{
    /// <summary>
    /// 债券计算器：由收益率算净价、全价与应计利息
    /// </summary>
    public class CalReq
    {
        public string goodsCode;
        public decimal? yield;
        public string settlementDate;
    }

    public class CalPo
    {
        public decimal? netPrice;
        public decimal? fullPrice;
        public decimal? accruedInterest;
    }
}
