/*
 * Describes one execution as used by order queries, order placement, history and the detail grids,
 * with fields grouped by bond, price, settlement, side A, side B and bridge. ShowSeq picks the
 * bridge sequence when there is one and otherwise the order sequence. CopyToEx returns what
 * RALMETECHelper.Copy produces, so edits can be made away from the cached object.
 */
using RALMETEC.Broker.Plugin.Model.CrossBridge;

namespace RALMETEC.Broker.Plugin.Model
{
    /// <summary>
    /// 订单中的一笔成交；A 方为发起经纪人一侧，B 方为对手经纪人一侧。
    /// 结算相关字段：settlementType/dealdate/settlementdate 为 Bid 侧，带 2 的为 Ofr 侧，日期为 yyyyMMdd
    /// </summary>
    public class OrderDetailPo
    {
        public string execId { get; set; }
        /// <summary>
        /// CopyDetail.AddRows fills this from the owning order's id, and CopyDetail.RemoveRows
        /// matches rows on it.
        /// </summary>
        public string orderId { get; set; }
        public decimal? seq { get; set; }
        /// <summary>
        /// 见 EOrderStatus：0 新意向，E/F BrokerB 确认/拒绝，G/H BrokerA 确认/拒绝，C 撤销，D 删除
        /// </summary>
        public string orderStatus { get; set; }
        /// <summary>
        /// CopyDetail shows an execution only while this is null or empty.
        /// </summary>
        public string delflag { get; set; }
        /// <summary>
        /// 1 表示该笔确认后需要经纪人查看
        /// </summary>
        public int isConfirmOperation { get; set; }
        /// <summary>
        /// 未读该笔的经纪人 id，逗号分隔
        /// </summary>
        public string brokerunread { get; set; }
        public string closebyidbkey { get; set; }

        public string goodsCode { get; set; }
        public string goodsShortName { get; set; }
        public string goodstype { get; set; }
        public string goodsSubType { get; set; }
        public string timeToMaturity { get; set; }

        public decimal? price { get; set; }
        public decimal? qty { get; set; }
        public decimal? quoteqty { get; set; }
        public string PriceFormat { get; set; }
        public bool IsGVN { get; set; }
        public bool IsInternalQuote { get; set; }
        /// <summary>
        /// 对手交易员的 QQ 号
        /// </summary>
        public string inf2 { get; set; }
        /// <summary>
        /// 报价时的价格
        /// </summary>
        public string inf3 { get; set; }

        public string settlementType { get; set; }
        public string settlementtype2 { get; set; }
        public string settlementdate { get; set; }
        public string settlementdate2 { get; set; }
        public string dealdate { get; set; }
        public string dealdate2 { get; set; }
        /// <summary>
        /// 交换等结算备注
        /// </summary>
        public string remarks { get; set; }
        /// <summary>
        /// CopyDetail sets this from OrderHelper.GetDisplaySettleForMain just before inserting the
        /// row.
        /// </summary>
        public string SettleDisplay { get; set; }

        public string brokerIdA { get; set; }
        public string brokerNameA { get; set; }
        public string bankIdA { get; set; }
        public string bankCodeA { get; set; }
        public string bankagentIdA { get; set; }
        public string bankAgentNameA { get; set; }
        public string TraderAInfo { get; set; }

        public string brokerIdB { get; set; }
        public string brokerNameB { get; set; }
        public string bankCodeB { get; set; }
        public string bankAgentIdB { get; set; }
        public string bankAgentNameB { get; set; }
        public string TraderBInfo { get; set; }

        /// <summary>
        /// Zero or less counts as no bridge sequence, so ShowSeq falls back to seq.
        /// </summary>
        public int bridgeSeq { get; set; }
        public string bridgefee { get; set; }
        public string bridgefee2 { get; set; }
        public string bridgesendto { get; set; }
        public string bridgesendto2 { get; set; }
        public string bridgechannel { get; set; }
        public string bridgechannel2 { get; set; }
        public bridgeOrder bridgeOrder { get; set; }
        public string OldOrderTxt { get; set; }
        public string OrderTxt { get; set; }

        /// <summary>
        /// 显示的序号：过桥序号优先
        /// </summary>
        public string ShowSeq
        {
            // For example, bridgeSeq 3 gives "3"; bridgeSeq 0 with seq 12 gives "12"; bridgeSeq 0
            // with no seq gives null.
            get { return bridgeSeq > 0 ? bridgeSeq.ToString() : seq?.ToString(); }
        }

        /// <summary>
        /// 深拷贝，修改拷贝不影响缓存中的成交
        /// </summary>
        public OrderDetailPo CopyToEx()
        {
            return Utils.RALMETECHelper.Copy(this);
        }
    }
}
