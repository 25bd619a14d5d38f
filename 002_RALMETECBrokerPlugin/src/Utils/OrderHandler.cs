/*
 * Caches the logged-in broker's orders for the server's trade date in two concurrent maps, one for
 * own orders and one for other brokers' bridge orders, and turns server pushes into events. Load
 * has to run first: it attaches the push handlers once, subscribes the topics again and rebuilds
 * the own-order map from a query. It then fills the bridge map on a background task and raises
 * LoadedOtherBridgeOrdersEvent when that task ends. Readers get copies, except through
 * GetOrderByIdWithoutCopy. ReviewProcessOrder changes a cached order in place before it publishes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Model.CrossBridge;
using RALMETEC.Frame.Utils;

namespace RALMETEC.Broker.Plugin.Utils
{
    /// <summary>
    /// 当天订单的缓存：Load 查询本人订单并订阅订单推送，之后每次推送更新缓存并通知界面。
    /// 他人过桥的订单在 Load 后另行加载，只用于过桥
    /// </summary>
    public class OrderHandler
    {
        private static OrderHandler instance = new OrderHandler();

        public static OrderHandler Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Keyed by order id. Load replaces the whole map, and the order and look-over pushes
        /// overwrite single entries.
        /// </summary>
        private readonly ConcurrentDictionary<string, OrderPo> orders = new ConcurrentDictionary<string, OrderPo>();
        /// <summary>
        /// Filled by LoadOtherBridgeOrders and the other-bridge push. Its entries never pass
        /// through WithOrderId.
        /// </summary>
        private readonly ConcurrentDictionary<string, OrderPo> otherBridgeOrders = new ConcurrentDictionary<string, OrderPo>();
        /// <summary>
        /// Guards the += lines in Load, so later loads do not attach the handlers again and fire
        /// each event twice per push.
        /// </summary>
        private bool isSubscribed;

        /// <summary>
        /// 订单 id 对应弹窗等待的 BrokerA / BrokerB 状态
        /// </summary>
        public Dictionary<string, string> dicExpectAStatus = new Dictionary<string, string>();
        /// <summary>
        /// Plain dictionaries rather than concurrent ones. Load clears both.
        /// </summary>
        public Dictionary<string, string> dicExpectBStatus = new Dictionary<string, string>();

        /// <summary>
        /// 他人过桥的订单是否已加载
        /// </summary>
        public bool LoadedOtherBridgeOrders { get; private set; }

        /// <summary>
        /// 订单推送(参数为拷贝)
        /// </summary>
        public event Action<OrderPo> UpdateOrder;
        /// <summary>
        /// 需查看的订单推送(参数为拷贝)
        /// </summary>
        public event Action<OrderPo> UpdateLookOverOrder;
        public event Action LoadedOtherBridgeOrdersEvent;
        /// <summary>
        /// 打开订单弹窗；bool 为是否激活已打开的弹窗
        /// </summary>
        public event Action<OrderPo, bool> OnOpenOrder;
        public event Action OnClearShowWin;

        private OrderHandler()
        {
        }

        /// <summary>
        /// 重新加载当天订单，并订阅订单推送与订单流程配置
        /// </summary>
        public void Load()
        {
            var server = BrokerCEDAServer.Instance;
            string sid = LocalEnv.UserInfo.SessionID;
            if (!isSubscribed)
            {
                isSubscribed = true;
                server.OnOrder += Server_OnOrder;
                server.OnLookOverOrder += Server_OnLookOverOrder;
                server.OnOtherBridgeOrder += Server_OnOtherBridgeOrder;
                server.OnConfig += OrderHelper.SetOrderFlow;
            }
            // 每次加载都重新订阅(重复订阅无妨)，重连后的加载也就恢复了推送
            server.SubScribe(new string[] { server.Topic_Prefix_Order + sid, server.LookOverTopic + sid, server.TopicOtherBridgeOrder + sid });
            server.ConfigSubScribeWithImage(new string[] { server.Topic_Prefix_Config + ConfigType.IDCBROKER_ORDER_FLOW });
            // The clears run after the query whatever its result, so a failed load leaves the
            // cache empty rather than stale.
            var reply = server.QueryOrders(NewRequest());
            orders.Clear();
            dicExpectAStatus.Clear();
            dicExpectBStatus.Clear();
            if (reply != null && reply.IsSuccess() && reply.datas != null)
            {
                foreach (var order in reply.datas)
                {
                    // A later duplicate id in datas overwrites the earlier entry.
                    orders[order.id] = WithOrderId(order);
                }
            }
            else
            {
                LogHelper.Warn("queryOrders failed: " + (reply == null ? "no reply" : reply.Msg));
            }
            // Reset before the task starts, so callers see false until the background load
            // finishes.
            LoadedOtherBridgeOrders = false;
            // Load returns without waiting, so a GetAllOrder(true) made right after it can miss
            // bridge orders.
            Task.Run(() => LoadOtherBridgeOrders());
        }

        private void LoadOtherBridgeOrders()
        {
            var reply = BrokerCEDAServer.Instance.QueryOtherBridgeOrders(NewRequest());
            otherBridgeOrders.Clear();
            if (reply != null && reply.Body != null && reply.Body.datas != null)
            {
                foreach (var order in reply.Body.datas)
                {
                    otherBridgeOrders[order.id] = order;
                }
            }
            // Set, and the event raised, even when the query failed and the map stayed empty.
            LoadedOtherBridgeOrders = true;
            LoadedOtherBridgeOrdersEvent?.Invoke();
        }

        private static OrderRequestPo NewRequest()
        {
            // The date uses server time in yyyy-MM-dd form with dashes, unlike the yyyyMMdd dates
            // that OrderHelper compares.
            return new OrderRequestPo { brokerId = LocalEnv.UserInfo.UserId, tradeDate = DateTimeEx.ServerTime.ToString("yyyy-MM-dd") };
        }

        /// <summary>
        /// 订单的拷贝；withOtherBridgeOrders 时含他人过桥的订单
        /// </summary>
        public List<OrderPo> GetAllOrder(bool withOtherBridgeOrders)
        {
            // Own orders come first and bridge orders after. Each item is a copy, so callers can
            // change items without touching the cache.
            var list = orders.Values.Select(RALMETECHelper.Copy).ToList();
            if (withOtherBridgeOrders)
            {
                list.AddRange(otherBridgeOrders.Values.Select(RALMETECHelper.Copy));
            }
            return list;
        }

        /// <summary>
        /// 缓存中的订单本身，调用方不得修改
        /// </summary>
        public OrderPo GetOrderByIdWithoutCopy(string id)
        {
            OrderPo order;
            // The second lookup runs only if the first fails, so when an id is in both maps the
            // own order is returned.
            if (orders.TryGetValue(id, out order) || otherBridgeOrders.TryGetValue(id, out order))
            {
                return order;
            }
            return null;
        }

        public void OpenOrder(OrderPo order, bool isActive)
        {
            OnOpenOrder?.Invoke(order, isActive);
        }

        public void ClearShowWin()
        {
            OnClearShowWin?.Invoke();
        }

        /// <summary>
        /// 预约桥状态变化：更新所在成交的桥状态并按订单推送通知
        /// </summary>
        public void ReviewProcessOrder(BridgeReserveState state)
        {
            // Searches only own orders, in no set order, for the first whose exec list holds this
            // execId. A state for a bridge order is dropped.
            var order = orders.Values.FirstOrDefault(o => o.execOrders != null && o.execOrders.Any(d => d.execId == state.execId));
            if (order == null)
            {
                return;
            }
            var detail = order.execOrders.First(d => d.execId == state.execId);
            if (detail.bridgeOrder == null)
            {
                // An exec with no bridge data gets a new bridgeOrder to hold the three states set
                // below.
                detail.bridgeOrder = new bridgeOrder { borderID = state.borderId, execId = state.execId };
            }
            detail.bridgeOrder.bridgeState = state.bridgeState;
            detail.bridgeOrder.ofrState = state.ofrState;
            detail.bridgeOrder.bidState = state.bidState;
            // The states were written into the cached object itself; the copy here only shields
            // that object from the handlers.
            UpdateOrder?.Invoke(RALMETECHelper.Copy(order));
        }

        /// <summary>
        /// 各笔成交记下所属订单的 id，确认、拒绝等修改按它发送
        /// </summary>
        private static OrderPo WithOrderId(OrderPo order)
        {
            // Changes the given instance and returns it. An order whose execOrders is null passes
            // through unchanged.
            order.execOrders?.ForEach(d => d.orderId = order.id);
            return order;
        }

        private void Server_OnOrder(OrderPo order)
        {
            orders[order.id] = WithOrderId(order);
            // The copy is made after stamping, so handlers see the orderId values and cannot
            // change the cached entry.
            UpdateOrder?.Invoke(RALMETECHelper.Copy(order));
        }

        private void Server_OnLookOverOrder(OrderPo order)
        {
            orders[order.id] = WithOrderId(order);
            UpdateLookOverOrder?.Invoke(RALMETECHelper.Copy(order));
        }

        private void Server_OnOtherBridgeOrder(OrderPo order)
        {
            // Raises no event. The push only affects later GetAllOrder(true) calls and id lookups.
            otherBridgeOrders[order.id] = order;
        }
    }
}
