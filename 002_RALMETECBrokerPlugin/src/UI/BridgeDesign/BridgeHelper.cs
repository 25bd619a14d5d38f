/*
 * Static helpers for the bridge window. They build the deal text that runs a bridge between the
 * two sides, and they add the fee, recipient and channel details. They attach a bridge to a live
 * deal found by its sequence number, through the order-change path. They also turn orders into the
 * filtered, sorted list of bridged deals. The Ofr and Bid sides come from TraderAInfo and
 * TraderBInfo, chosen by IsGVN in the same way for the text and the pinyin columns. Empty parts
 * are dropped before joining, so missing fields leave no doubled separators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ats.Foundation.Message;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Model.CrossBridge;
using RALMETEC.Broker.Plugin.Utils;
using RALMETEC.Common;
using RALMETEC.Frame.Utils;

namespace RALMETEC.Broker.Plugin.UI.BridgeDesign
{
    /// <summary>
    /// 过桥：桥文本、把桥加入成交、过桥列表
    /// </summary>
    public static class BridgeHelper
    {
        /// <summary>
        /// 成交经桥的文本：债券、价格、量、结算方式，再写出经桥的两边。Ofr 方为 IsGVN 时的 A 方，否则为 B 方；
        /// bridgeType 含 "O" 时 Ofr 方出给桥，含 "B" 时桥出给 Bid 方，如 "240210.IB 24国开10 2.15 5000 +1 甲 出给 桥(张三) 出给 乙"
        /// </summary>
        public static string CreateBridgeTxt(OrderDetailPo o, string bridgeType, UserBridge bridge)
        {
            // For example, IsGVN false gives ofr = TraderBInfo and bid = TraderAInfo.
            string ofr = o.IsGVN ? o.TraderAInfo : o.TraderBInfo;
            string bid = o.IsGVN ? o.TraderBInfo : o.TraderAInfo;
            // When both names are empty the bridge part is empty rather than "()"; if only the
            // trader name is empty it reads like "甲行()".
            string bridgeName = string.IsNullOrEmpty(bridge.bankName) && string.IsNullOrEmpty(bridge.bankAgentName) ? string.Empty : string.Format("{0}({1})", bridge.bankName, bridge.bankAgentName);
            var legs = new List<string>();
            // bridgeType is checked with Contains, so "B,O", "O" and "B" all work. With neither
            // letter, no legs are added and the text ends after the settlement.
            if (bridgeType.Contains("O"))
            {
                legs.Add(ofr);
                legs.Add(bridgeName);
            }
            if (bridgeType.Contains("B"))
            {
                // For Bid only, the bridge goes first so the text reads "桥 出给 bid". With "B,O" the
                // bridge was already added by the Ofr leg, giving "ofr 出给 桥 出给 bid".
                if (legs.Count == 0)
                {
                    legs.Add(bridgeName);
                }
                legs.Add(bid);
            }
            string goods = OrderHelper.ShowCodeOrName(o);
            // When the deal has a code, its short name is appended after the text ShowCodeOrName
            // returns.
            if (!string.IsNullOrEmpty(o.goodsCode))
            {
                goods = Join(" ", goods, o.goodsShortName);
            }
            // PriceFormat wins when set; otherwise the raw price is shown with up to four
            // decimals, so 2.1500m becomes "2.15".
            string price = string.IsNullOrEmpty(o.PriceFormat) ? o.price?.ToString("0.####") : o.PriceFormat;
            // A null price or qty produces null here, and Join drops that part.
            return Join(" ", goods, price, o.qty?.ToString("0.####"), OrderHelper.GetDisplaySettle(o), string.Join(" 出给 ", legs));
        }

        /// <summary>
        /// 发出的文本：old 后接桥费、发给与渠道，各为 "Ofr/Bid"(两边相同时只写一个)，再接桥的备注
        /// </summary>
        public static string GetBridgeTxt(OrderDetailPo o, UserBridge bridge, string old)
        {
            string fee = OrderHelper.JoinSides(o.bridgefee, o.bridgefee2);
            string sendTo = OrderHelper.JoinSides(o.bridgesendto, o.bridgesendto2);
            string channel = OrderHelper.JoinSides(ChannelName(o.bridgechannel), ChannelName(o.bridgechannel2));
            // A null or empty fee or recipient drops its whole labelled part instead of leaving
            // "桥费:". The channel has no label.
            return Join(" ", old, string.IsNullOrEmpty(fee) ? null : "桥费:" + fee, string.IsNullOrEmpty(sendTo) ? null : "发给:" + sendTo, channel, bridge.remark);
        }

        /// <summary>
        /// Maps a stored channel value to the name of the EChannel member that EqualsToValue
        /// matches. An empty or unmatched value comes back unchanged.
        /// </summary>
        private static string ChannelName(string channel)
        {
            if (string.IsNullOrEmpty(channel))
            {
                return channel;
            }
            // The first matching member in enum order wins.
            foreach (EChannel c in Enum.GetValues(typeof(EChannel)))
            {
                if (c.EqualsToValue(channel))
                {
                    return c.ToString();
                }
            }
            return channel;
        }

        private static string Join(string separator, params string[] parts)
        {
            // For example, Join(" ", "a", null, "", "b") gives "a b".
            return string.Join(separator, parts.Where(p => !string.IsNullOrEmpty(p)));
        }

        /// <summary>
        /// 把桥加入(添加桥)或预约(预约桥)到内码为 seq 的未删除成交，经修改队列发送；找不到成交时返回 null
        /// </summary>
        public static OrderDetailPo SendBridge(string seq, UserBridge bridge, ECommandType commandType)
        {
            decimal value;
            // seq is trimmed and must parse as a decimal: " 12 " finds the deal with seq 12, and
            // "abc" returns null without logging.
            if (!decimal.TryParse(seq.Trim(), out value))
            {
                return null;
            }
            // Walks the orders in the order GetAllOrder returns them and stops at the first deal
            // with this seq whose delflag is empty.
            foreach (var order in OrderHandler.Instance.GetAllOrder(true))
            {
                var detail = order.execOrders.FirstOrDefault(d => d.seq == value && string.IsNullOrEmpty(d.delflag));
                if (detail != null)
                {
                    // Built from the order id and deal execId; the bridge goes only on the
                    // request's first exec entry.
                    var request = OrderHelper.GetUpdateOrderPoNew(null, commandType, order.id, detail.execId);
                    request.execOrders[0].bridgeOrder = new bridgeOrder
                    {
                        execId = detail.execId,
                        brokerId = LocalEnv.UserInfo.UserId,
                        reserveBrokerId = commandType == ECommandType.预约桥 ? LocalEnv.UserInfo.UserId : null,
                        instId = bridge.bankId,
                        instName = bridge.bankName,
                        instTradeId = bridge.bankAgentId,
                        instTradeName = bridge.bankAgentName,
                        feeInstTradeName = bridge.feeBankAgentName,
                        contactType = bridge.contactType,
                        ofrDir = 2,
                        bidDir = 2,
                    };
                    // What is returned is the deal object found in the order list, not the
                    // request.
                    OrderHelper.ChangeOrder(request);
                    return detail;
                }
            }
            // Reached when no order holds a live deal with this seq; callers treat null as not
            // found.
            LogHelper.Info("加桥找不到成交, 内码=" + seq);
            return null;
        }

        /// <summary>
        /// 过桥列表：有桥且未删除的成交，按 filter 过滤(key 为空或 全部 时不过滤)；分组时按 BridgeGroupSort，否则按 BridgeNormalSort
        /// </summary>
        public static List<BridgeOrderDetail> GetBridgeOrders(IEnumerable<OrderPo> orders, EFilterType filter, string key, bool group)
        {
            var list = new List<BridgeOrderDetail>();
            foreach (var order in orders)
            {
                foreach (var d in order.execOrders.Where(d => d.bridgeOrder != null && string.IsNullOrEmpty(d.delflag)))
                {
                    // A serialize/deserialize round trip turns each deal into a new
                    // BridgeOrderDetail with the same serialized fields, so the fields set below
                    // go on that new object.
                    var b = MsgHelper.Deserialize<BridgeOrderDetail>(MsgHelper.Serializer(d));
                    b.orderId = order.id;
                    b.createTime = order.createTime?.ToString() ?? string.Empty;
                    // Every row is treated as bridged on both sides; BridgeWinNew builds its text
                    // with the same "B,O".
                    b.bridgeType = "B,O";
                    b.isBidBridge = string.Empty;
                    b.bridgecreatetime = d.bridgeOrder.createTime;
                    // Initials of each side's text, with the sides chosen by IsGVN as in
                    // CreateBridgeTxt.
                    b.OfrInstNamePY = PinYin(d.IsGVN ? d.TraderAInfo : d.TraderBInfo);
                    b.BidInstNamePY = PinYin(d.IsGVN ? d.TraderBInfo : d.TraderAInfo);
                    if (Match(b, filter, key))
                    {
                        list.Add(b);
                    }
                }
            }
            // OrderBy is stable, so rows the comparer treats as equal keep the order of orders and
            // deals above.
            IComparer<BridgeOrderDetail> sort = group ? new BridgeGroupSort() : new BridgeNormalSort();
            return list.OrderBy(b => b, sort).ToList();
        }

        private static string PinYin(string name)
        {
            // One GetFirstPY result per character, joined; null or empty names pass through
            // unchanged.
            return string.IsNullOrEmpty(name) ? name : string.Concat(name.Select(c => ChinesePYHelper.GetFirstPY(c.ToString())));
        }

        private static bool Match(OrderDetailPo d, EFilterType filter, string key)
        {
            // A blank key matches every row, whatever the filter.
            if (string.IsNullOrWhiteSpace(key))
            {
                return true;
            }
            key = key.Trim();
            switch (filter)
            {
                case EFilterType.编号:
                    decimal seq;
                    // The whole key must parse as a number equal to seq, so "12" doesn't match seq
                    // 112.
                    return decimal.TryParse(key, out seq) && d.seq == seq;
                case EFilterType.债券:
                    // Case-sensitive substring match on the code or the short name.
                    return (d.goodsCode ?? string.Empty).Contains(key) || (d.goodsShortName ?? string.Empty).Contains(key);
                case EFilterType.日期:
                    return (d.dealdate ?? string.Empty).Contains(key) || (d.dealdate2 ?? string.Empty).Contains(key);
                case EFilterType.Price:
                    // Uses PriceFormat when it is not null, otherwise the default string of the
                    // price; the key "2.1" matches a price of 2.15.
                    return (d.PriceFormat ?? d.price?.ToString() ?? string.Empty).Contains(key);
                // 全部 and any other filter match every row.
                default:
                    return true;
            }
        }
    }
}
