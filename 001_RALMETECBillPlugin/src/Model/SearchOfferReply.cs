/*
 * Offer search reply: a totalSize number plus a Data list of RalmetecBrokerBillOffer entries.
 */
using System.Collections.Generic;
using RALMETEC.Bill.Plugin.Model;

namespace RALMETEC.Bill.Plugin.Model
{

    public class SearchOfferReply : BaseReplyPo
    {
        public int totalSize;

        public List<RalmetecBrokerBillOffer> Data;
    }
}
