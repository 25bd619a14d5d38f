namespace RALMETEC.Broker.Plugin.Model.Quote
{
    /// <summary>
    /// 按结算方式(如 "+1"、"明天+0")计算交易日与结算日
    /// </summary>
    public class CalSettlementDateReqPo
    {
        public string settlementType;
    }

    /// <summary>
    /// 日期为 yyyyMMdd
    /// </summary>
    public class CalSettlementDatePo
    {
        public string dealDate;
        public string settlementDate;
    }
}
