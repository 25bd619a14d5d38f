/*
 * Holds this user's bridge list loaded from the server. Load fetches it, fills missing display
 * names, swaps the whole list in and raises BridgesChanged; GetBridgeById searches whichever list
 * is current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Frame.Utils;

namespace RALMETEC.Broker.Plugin.Utils
{
    /// <summary>
    /// 本人的桥(过桥通道)：经 queryUserBridge 加载
    /// </summary>
    public class UserBridgeHandler
    {
        private static readonly UserBridgeHandler instance = new UserBridgeHandler();

        public static UserBridgeHandler Instance
        {
            get { return instance; }
        }

        private UserBridgeHandler()
        {
        }

        /// <summary>
        /// 每次加载换成新的列表，已取走的列表不再变化
        /// </summary>
        public List<UserBridge> Bridges { get; private set; } = new List<UserBridge>();

        /// <summary>
        /// 桥的列表换过了
        /// </summary>
        public event Action BridgesChanged;

        /// <summary>
        /// 无应答或失败时保留原来的桥
        /// </summary>
        public void Load()
        {
            var reply = BrokerCEDAServer.Instance.queryUserBridge();
            if (reply == null || !reply.IsSuccess() || reply.Data == null)
            {
                LogHelper.Warn("queryUserBridge failed: " + (reply == null ? "no reply" : reply.Msg));
                return;
            }
            // Only empty display names are filled, as "bankName(bankAgentName)": bankName A with
            // bankAgentName B gives "A(B)".
            foreach (var bridge in reply.Data.Where(b => string.IsNullOrEmpty(b.InstTraderShow)))
            {
                bridge.InstTraderShow = string.Format("{0}({1})", bridge.bankName, bridge.bankAgentName);
            }
            Bridges = reply.Data;
            // Raised after the swap, so handlers that read Bridges see the new list.
            BridgesChanged?.Invoke();
        }

        /// <summary>
        /// 机构 Id 与交易员 Id 都相同的桥，没有时为 null
        /// </summary>
        public UserBridge GetBridgeById(string instId, string traderId)
        {
            // Uses ordinal string equality; when several bridges match, the first in server order
            // wins.
            return Bridges.FirstOrDefault(b => b.bankId == instId && b.bankAgentId == traderId);
        }
    }
}
