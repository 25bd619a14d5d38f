using RALMETEC.Broker.Plugin.Model.CrossBridge;

namespace RALMETEC.Broker.Plugin.Model
{
    /// <summary>
    /// 订单中的一笔成交；A 方为发起经纪人一侧，B 方为对手经纪人一侧。
    /// 结算相关字段：settlementType/dealdate/settlementdate 为 Bid 侧，带 2 的为 Ofr 侧，日期为 yyyyMMdd
    /// </summary>
    public class OrderDetailPo
    {
        public string execId;
        public string orderId;
        public decimal? seq;
        /// <summary>
        /// 见 EOrderStatus：0 新意向，E/F BrokerB 确认/拒绝，G/H BrokerA 确认/拒绝，C 撤销，D 删除
        /// </summary>
        public string orderStatus;
        public string delflag;
        /// <summary>
        /// 1 表示该笔确认后需要经纪人查看
        /// </summary>
        public int isConfirmOperation;
        /// <summary>
        /// 未读该笔的经纪人 id，逗号分隔
        /// </summary>
        public string brokerunread;
        public string closebyidbkey;

        public string goodsCode;
        public string goodsShortName;
        public string goodstype;
        public string goodsSubType;
        public string timeToMaturity;

        public decimal? price;
        public decimal? qty;
        public decimal? quoteqty;
        public string PriceFormat;
        public bool IsGVN;
        public bool IsInternalQuote;
        /// <summary>
        /// 对手交易员的 QQ 号
        /// </summary>
        public string inf2;
        /// <summary>
        /// 报价时的价格
        /// </summary>
        public string inf3;

        public string settlementType;
        public string settlementtype2;
        public string settlementdate;
        public string settlementdate2;
        public string dealdate;
        public string dealdate2;
        /// <summary>
        /// 交换等结算备注
        /// </summary>
        public string remarks;
        public string SettleDisplay;

        public string brokerIdA;
        public string brokerNameA;
        public string bankIdA;
        public string bankCodeA;
        public string bankagentIdA;
        public string bankAgentNameA;
        public string TraderAInfo;

        public string brokerIdB;
        public string brokerNameB;
        public string bankCodeB;
        public string bankAgentIdB;
        public string bankAgentNameB;
        public string TraderBInfo;

        public int bridgeSeq;
        public string bridgefee;
        public string bridgefee2;
        public string bridgesendto;
        public string bridgesendto2;
        public string bridgechannel;
        public string bridgechannel2;
        public bridgeOrder bridgeOrder;
        public string OldOrderTxt;
        public string OrderTxt;

        /// <summary>
        /// 显示的序号：过桥序号优先
        /// </summary>
        public string ShowSeq
        {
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
