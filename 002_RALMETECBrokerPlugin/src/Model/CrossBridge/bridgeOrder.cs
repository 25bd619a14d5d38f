using System.Collections.Generic;

namespace RALMETEC.Broker.Plugin.Model.CrossBridge
{
    /// <summary>
    /// Bridge order between an offer side and a bid side, with an overall state and one state for
    /// each side.
    /// </summary>
    public class bridgeOrder
    {
        /// <summary>
        /// 桥接单ID
        /// </summary>
        public string borderID { get; set; }

        /// <summary>
        /// 桥接生成类型 0 转报价  1为手动桥接
        /// </summary>
        public int bridgeSource { get; set; }

        /// <summary>
        /// 桥接单状态
        /// </summary>
        public int bridgeState { get; set; }

        /// <summary>
        /// 桥接单状态枚举
        /// </summary>
        public EBridgeState bridgeStateEnum
        {
            // Reads the stored int as EBridgeState; values with no named member pass through
            // unchanged.
            get
            {
                return (EBridgeState)this.bridgeState;
            }

            set
            {
                // Writes through to bridgeState, so the int and the enum never disagree.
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
        /// 报价方桥接状态枚举
        /// </summary>
        public BridgeState OfrbridgeStateEnum
        {
            // Offer-side view over ofrState; no range check on cast.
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
        /// 应价方桥接状态枚举
        /// </summary>
        public BridgeState BidbridgeStateEnum
        {
            // Bid-side view over bidState; no range check on cast.
            get
            {
                return (BridgeState)this.bidState;
            }

            set
            {
                this.bidState = (int)value;
            }
        }

        /// <summary>
        /// 桥接单桥接类型
        /// </summary>
        public int bridgeType { get; set; }

        /// <summary>
        /// 报价方经纪Id
        /// </summary>
        public string brokerId { get; set; }

        /// <summary>
        /// 创建人员
        /// </summary>
        public string createBy { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public string createTime { get; set; }

        /// <summary>
        /// 成交单Id
        /// </summary>
        public string execId { get; set; }

        /// <summary>
        /// 桥接机构ID
        /// </summary>
        public string instId { get; set; }

        /// <summary>
        /// 桥接机构名称
        /// </summary>
        public string instName { get; set; }

        /// <summary>
        /// 桥接机构交易员ID
        /// </summary>
        public string instTradeId { get; set; }

        /// <summary>
        /// 桥接机构交易员名称
        /// </summary>
        public string instTradeName { get; set; }

        /// <summary>
        /// 预桥接经纪ID
        /// </summary>
        public string reserveBrokerId { get; set; }

        /// <summary>
        /// 桥接单删除状态0未删除1已删除
        ///  获取所有状态查询使用，
        /// </summary>
        public int state { get; set; }

        /// <summary>
        /// 修改人员
        /// </summary>
        public string updateBy { get; set; }

        /// <summary>
        /// 桥接单修改时间
        /// </summary>
        public string updateTime { get; set; }

        /// <summary>
        /// 复合单备注
        /// </summary>
        public string combinedOrderRemark { get; set; }

        /// <summary>
        ///  代付方机构Id
        /// </summary>
        public string feeInstId { get; set; }

        /// <summary>
        /// 代付方机构名称
        /// </summary>
        public string feeInstName { get; set; }

        /// <summary>
        /// 代付方机构交易员Id
        /// </summary>
        public string feeInstTradeId { get; set; }

        /// <summary>
        /// 代付方机构交易员名称
        /// </summary>
        public string feeInstTradeName { get; set; }

        /// <summary>
        /// 通讯方式(A、电话；B、传真；C、邮箱)
        /// </summary>
        public string contactType { get; set; }

        /// <summary>
        ///  报价协议编号
        /// </summary>
        public string ofrAgreementNo { get; set; }

        /// <summary>
        ///  应价协议编号
        /// </summary>
        public string bidAgreementNo { get; set; }

        /// <summary>
        /// 报价方向
        /// </summary>
        public int ofrDir { get; set; }

        /// <summary>
        /// 应价方向
        /// </summary>
        public int bidDir { get; set; }

        /// <summary>
        /// 应价方原始桥接备注
        /// </summary>
        public string bidOriginalBridgeRemark { get; set; }

        /// <summary>
        /// 报价方原始桥接备注
        /// </summary>
        public string ofrOriginalBridgeRemark { get; set; }

        /// <summary>
        /// 报价方特殊桥接费
        /// </summary>
        public string OfrSpecialBridgeFee { get; set; }

        /// <summary>
        /// 应价方特殊桥接费
        /// </summary>
        public string BidSpecialBridgeFee { get; set; }

        /// <summary>
        /// CRM最优经纪人Id列表
        /// </summary>
        public List<string> CrmBindBrokers { get; set; }
    }
}
