namespace RALMETEC.Broker.Plugin.Model.CrossBridge
{
    /// <summary>
    /// Reserve-bridge review request; bridgeState is the state applied if the review is approved.
    /// </summary>
    public class BridgeReserveReviews
    {
        /// <summary>
        /// 桥接单Id
        /// </summary>
        public string borderId;

        /// <summary>
        /// 成交单Id
        /// </summary>
        public string execId;

        /// <summary>
        /// 操作类型
        /// </summary>
        public int operateType;

        /// <summary>
        /// 预桥接审批请求Id
        /// </summary>
        public string reviewId;

        /// <summary>
        /// 审批通过时最终桥接单成交状态
        /// </summary>
        public int bridgeState;

        /// <summary>
        /// 创建人
        /// </summary>
        public string createBy;

        /// <summary>
        /// 创建时间
        /// </summary>
        public string createTime;

        /// <summary>
        /// 机构
        /// </summary>
        public string instId;

        /// <summary>
        /// 机构交易员
        /// </summary>
        public string instTradeId;

        /// <summary>
        /// 操作类型
        /// </summary>
        public EOperateType operateTypeEnum
        {
            // operateType viewed as EOperateType; the cast is not range checked.
            get
            {
                return (EOperateType)this.operateType;
            }

            set
            {
                // Setting the enum rewrites the int field.
                this.operateType = (int)value;
            }
        }

        /// <summary>
        /// 桥接成交单状态
        /// </summary>
        public EBridgeState bridgeStateEnum
        {
            // Approval-time state as EBridgeState over the bridgeState field.
            get
            {
                return (EBridgeState)this.bridgeState;
            }

            set
            {
                this.bridgeState = (int)value;
            }
        }

        /// <summary>
        /// 报价方桥接状态
        /// </summary>
        public int ofrState { get; set; }

        /// <summary>
        /// 应价方桥接状态
        /// </summary>
        public int bidState { get; set; }

        /// <summary>
        /// 报价方桥接状态
        /// </summary>
        public BridgeState OfrbridgeStateEnum
        {
            // Offer-side enum over ofrState, written through on set.
            get
            {
                return (BridgeState)this.ofrState;
            }

            set
            {
                this.ofrState = (int)value;
            }
        }

        /// <summary>
        /// 应价方桥接状态
        /// </summary>
        public BridgeState BidbridgeStateEnum
        {
            // Bid-side enum over bidState, written through on set.
            get
            {
                return (BridgeState)this.bidState;
            }

            set
            {
                this.bidState = (int)value;
            }
        }
    }
}
