/*
 * Describes one of a broker's bridges: bank fields name the institution and bankAgent fields its
 * trader, alongside fee, contact and routing fields, pinyin forms and a display name. BridgeHelper
 * builds the bridge label from bankName and bankAgentName and appends remark to sent text.
 * BridgeWinNew shows InstTraderShow in review lines, and it builds a UserBridge with only those
 * two names when a bridge isn't found.
 */
namespace RALMETEC.Broker.Plugin.Model
{
    /// <summary>
    /// 经纪人的一个桥(机构及其交易员)，字段同 UserBridgeChangeRequestPo，另有拼音与显示名
    /// </summary>
    public class UserBridge
    {
        public string bridgeId { get; set; }
        public string bankId { get; set; }
        public string bankName { get; set; }
        public string bankShortName { get; set; }
        public string bankAgentId { get; set; }
        public string bankAgentName { get; set; }
        public string contactType { get; set; }
        public string feeBankAgentName { get; set; }
        public string sendto { get; set; }
        public string channel { get; set; }
        public string remark { get; set; }
        public string PinYin { get; set; }
        public string PinYinFull { get; set; }
        public string TraderPinYin { get; set; }
        public string TraderPinYinFull { get; set; }
        public string InstTraderShow { get; set; }
    }
}
