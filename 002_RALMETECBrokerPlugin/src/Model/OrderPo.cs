/*
 * An order with its id, creation time and list of executions.
 */
using System.Collections.Generic;

namespace RALMETEC.Broker.Plugin.Model
{
    /// <summary>
    /// 订单：一笔订单含多笔成交(腿)
    /// </summary>
    public class OrderPo
    {
        public string id { get; set; }
        /// <summary>
        /// 创建时间，毫秒时间戳
        /// </summary>
        public long? createTime { get; set; }
        /// <summary>
        /// Starts as an empty list, so a newly built order can be iterated without a null check.
        /// </summary>
        public List<OrderDetailPo> execOrders { get; set; } = new List<OrderDetailPo>();
    }
}
