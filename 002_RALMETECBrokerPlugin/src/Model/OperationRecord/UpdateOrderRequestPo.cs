/*
 * An update request for one order: the order id plus one UpdateExecOrderPo per execution to
 * change, each naming its execId and the command to apply.
 */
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
        /// <summary>
        /// The integer value of an ECommandType; it decides which of the remaining fields matter.
        /// </summary>
        public int commandType;
        public string orderStatus;
        /// <summary>
        /// "1" 标记为已读
        /// </summary>
        public string brokerreadflag;
        public string bankAgentIdA;
        public string bankAgentIdB;
        public Model.CrossBridge.bridgeOrder bridgeOrder;
        /// <summary>
        /// 修改结算类型A/B：该侧的结算方式、交易日与结算日(yyyyMMdd)，及交换等备注
        /// </summary>
        public string settlementType;
        public string dealdate;
        public string settlementdate;
        public string remarks;
    }
}
