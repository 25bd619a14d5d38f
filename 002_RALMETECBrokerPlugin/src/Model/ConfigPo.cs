/*
 * Defines a reply that carries a list of parameter records, each a key, value, description, user
 * and time as strings. It also defines a separate class of five string settings named after broker
 * order-flow steps. None of these types convert or validate their values.
 */
using System.Collections.Generic;

namespace RALMETEC.Broker.Plugin.Model
{
    public class ConfigReplyPo : BaseReplyPo
    {
        public List<ConfigModel> param { get; set; }
    }
    public class ConfigModel
    {
        public string createtime { get; set; }
        public string username { get; set; }
        public string paramkey { get; set; }
        public string paramvalue { get; set; }
        public string paramdesc { get; set; }
    }

    public class RalmetecBrokerOrderFlow
    {
        public string brokerAShowBox_BrokerAFilledNew { get; set; }

        public string brokerBShowBox_BrokerAFiledConfirm { get; set; }
        public string brokerBShowBox_BrokerBPartiallyFiledConfirm { get; set; }

        public string brokerAAutoConfirm_BrokerBFiledConfirm { get; set; }
        public string brokerAAutoConfirm_BrokerBPartiallyFiledConfirm { get; set; }
    }
}
