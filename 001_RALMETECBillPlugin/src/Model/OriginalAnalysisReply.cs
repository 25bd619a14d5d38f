/*
 * Reply whose data field holds one RalmetecBrokerBillOffer, alongside BaseReplyPo's members.
 */
namespace RALMETEC.Bill.Plugin.Model
{

    public class OriginalAnalysisReply : BaseReplyPo
    {
        public RalmetecBrokerBillOffer data;
    }
}
