/*
 * Extends BaseReplyPo with a single CalSettleDatePo value in Data.
 */
namespace RALMETEC.Broker.Plugin.Model
{
    public class CalSettleDateReplyPo: BaseReplyPo
    {
        public CalSettleDatePo Data;
    }
}
