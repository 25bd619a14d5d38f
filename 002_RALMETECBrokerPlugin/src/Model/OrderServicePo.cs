/*
 * Request and reply pairs for the order service: querying a broker's orders for one day, placing
 * an order, fetching a reference price, reading an execution's history, and sending execution
 * details to traders. Every reply here extends BaseReplyPo, so a caller checks IsSuccess before
 * reading its data.
 */
using System.Collections.Generic;

namespace RALMETEC.Broker.Plugin.Model
{
    /// <summary>
    /// 查询订单：brokerId 的经纪人在 tradeDate(yyyy-MM-dd) 的订单
    /// </summary>
    public class OrderRequestPo
    {
        public string brokerId;
        public string tradeDate;
    }

    public class OrderReplyPo : BaseReplyPo
    {
        public List<OrderPo> datas;
    }

    /// <summary>
    /// 下单：一笔订单的各笔成交
    /// </summary>
    public class PlaceOrderRequestPo
    {
        public List<OrderDetailPo> execOrders;
    }

    public class PlaceOrderReplyPo : BaseReplyPo
    {
        public string id;
    }

    public class ReferPriceRequestPo
    {
        public string goodsCode;
    }

    public class ReferPriceReplyPo : BaseReplyPo
    {
        /// <summary>
        /// The reference price comes back as text, not a number.
        /// </summary>
        public string price;
    }

    /// <summary>
    /// 一笔成交的修改历史
    /// </summary>
    public class OrderHistRequestPo
    {
        public string execId;
    }

    public class OrderHistReplyPo : BaseReplyPo
    {
        public List<OrderDetailPo> datas;
    }

    /// <summary>
    /// 把成交信息发给交易员
    /// </summary>
    public class SendMsgRequestPo
    {
        public string id;
        public List<OrderDetailPo> execOrders;
    }

    public class SendQQMsgRequestPo
    {
        public string bankAgentCode;
        public string inf1;
    }
}
