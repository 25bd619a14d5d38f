using System.Collections.Generic;

namespace RALMETEC.Broker.Plugin.Model.OperationRecord
{
    /// <summary>
    /// 修改一笔订单中的若干成交
    /// </summary>
    public class UpdateOrderRequestPo
    {
        public string id;
        public List<UpdateExecOrderPo> execOrders;
    }

    /// <summary>
    /// 对一笔成交的一个操作：commandType 见 ECommandType，其余字段按操作填写
    /// </summary>
    public class UpdateExecOrderPo
    {
        public string execId;
        public int commandType;
        public string orderStatus;
        /// <summary>
        /// "1" 标记为已读
        /// </summary>
        public string brokerreadflag;
        public string bankAgentIdA;
        public string bankAgentIdB;
        public Model.CrossBridge.bridgeOrder bridgeOrder;
    }
}
