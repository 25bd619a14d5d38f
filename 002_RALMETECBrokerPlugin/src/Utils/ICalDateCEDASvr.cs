/*
 * Three request/reply calls, each taking one request object and returning its reply type directly.
 */
using RALMETEC.Broker.Plugin.Model.Quote;

namespace RALMETEC.Broker.Plugin.Utils
{
    public interface ICalDateCEDASvr
    {
        CalSettlementDatePo SearchCalSettlementDate(CalSettlementDateReqPo requestParam);

        CalPo RequestCal(CalReq request);
        
        QuotePo RequestQuote(BondBranchQuote request);

    }
}
