/*
 * Adds a read-only label: bankName, then bankAgentName in parentheses; a null name formats as
 * empty.
 */
namespace RALMETEC.Broker.Plugin.Model.CrossBridge
{
    public class UserBridgeEx : UserBridge
    {
        /// <summary>
        /// 展示委托方
        /// </summary>
        public string InstTraderName { get {
                return string.Format("{0}({1})", bankName, bankAgentName);
            } }
    }
}
