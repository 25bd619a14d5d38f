namespace RALMETEC.Broker.Plugin.Model.CrossBridge
{
    /// <summary>
    /// 过桥列表中的一笔成交：成交加上两侧机构拼音与桥信息。isBidBridge "1" 为 Ofr 侧桥，"2" 为 Bid 侧桥
    /// </summary>
    public class BridgeOrderDetail : OrderDetailPo
    {
        public string OfrInstNamePY;
        public string BidInstNamePY;
        public string createTime;
        public string bridgeType;
        public string bridgecreatetime;
        public string isBidBridge;
        public bridgeOrder bridgeOrder2;
    }
}
