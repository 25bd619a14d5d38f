/*
 * Reply listing paying-institution details in Data, with a separate total count.
 */
using System.Collections.Generic;

namespace RALMETEC.Broker.Plugin.Model.DesignModel
{
    public class PaymentInstReplyPo : BaseReplyPo
    {
        public List<PaymentInstDetail> Data;

        public int total { get; set; }
    }
}
