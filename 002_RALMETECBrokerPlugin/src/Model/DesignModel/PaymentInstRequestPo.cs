/*
 * Request sending a batch of paying-institution details together with a businessOperateType
 * string.
 */
using System.Collections.Generic;

namespace RALMETEC.Broker.Plugin.Model.DesignModel
{
    public class PaymentInstRequestPo
    {
        public string businessOperateType { get; set; }

        public List<PaymentInstDetail> datas { get; set; }
    }
}
