/*
 * Tests OrderHandler, the singleton cache of today's orders. Load queries "queryOrders" with the
 * user id from LocalEnv and fills the cache. Pushes on the order and look-over topics then update
 * the cache and raise UpdateOrder or UpdateLookOverOrder. Other brokers' bridge orders are fetched
 * after the load and show up only when GetAllOrder is passed true. GetAllOrder hands out copies,
 * while GetOrderByIdWithoutCopy returns the cached object itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Ats.Foundation.Message;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Model.CrossBridge;
using RALMETEC.Broker.Plugin.Utils;
using RALMETEC.Frame.Utils;
using Xunit;

namespace RALMETEC.Tests.Broker
{
    [Collection("bus")]
    public class OrderHandlerTests : IDisposable
    {
        private readonly IBrokerCEDAServer server = BrokerCEDAServer.Instance;
        private readonly OrderHandler handler = OrderHandler.Instance;
        private readonly SharedState state = new SharedState();

        public OrderHandlerTests()
        {
            // The session id "s1" is the suffix of the push topics used below, and UserId goes
            // into the load request.
            LocalEnv.UserInfo = new UserInfo { UserId = "1001", SessionID = "s1" };
        }

        public void Dispose()
        {
            state.Dispose();
        }

        private static OrderPo Order(string id, long createTime, params OrderDetailPo[] details)
        {
            return new OrderPo { id = id, createTime = createTime, execOrders = details.ToList() };
        }

        /// <summary>Loads these orders as the server's answer to today's query.</summary>
        private void Load(params OrderPo[] orders)
        {
            // Load replaces whatever an earlier test left in the singleton's cache with these
            // orders.
            state.Serve("BrokerSvr", "queryOrders", r => MsgHelper.Serializer(new OrderReplyPo { Code = "0000", datas = orders.ToList() }));
            handler.Load();
        }

        [Fact]
        public void LoadTakesTodaysOrdersAndHandsOutCopies()
        {
            string requested = null;
            state.Serve("BrokerSvr", "queryOrders", r =>
            {
                requested = r;
                return MsgHelper.Serializer(new OrderReplyPo { Code = "0000", datas = new List<OrderPo> { Order("o1", 1, new OrderDetailPo { execId = "e1" }), Order("o2", 2) } });
            });
            handler.Load();

            var orders = handler.GetAllOrder(false);
            orders.Single(o => o.id == "o1").execOrders.Clear();

            // The load request carries the logged-in user's id as brokerId.
            Assert.Contains("\"brokerId\":\"1001\"", requested);
            Assert.Equal(new[] { "o1", "o2" }, orders.Select(o => o.id).OrderBy(i => i));
            Assert.Single(handler.GetOrderByIdWithoutCopy("o1").execOrders);
        }

        [Fact]
        public void OrderPushesUpdateTheCacheAndTheScreens()
        {
            Load(Order("o1", 1, new OrderDetailPo { execId = "e1", orderStatus = "0" }));
            var updated = new List<OrderPo>();
            var lookedOver = new List<OrderPo>();
            Action<OrderPo> onUpdate = o => updated.Add(o);
            Action<OrderPo> onLookOver = o => lookedOver.Add(o);
            handler.UpdateOrder += onUpdate;
            handler.UpdateLookOverOrder += onLookOver;
            try
            {
                // Objects are published directly rather than as JSON text. An update to the known
                // o1 replaces its status, and the unknown o3 is added to the cache.
                MessageBus.Publish(server.Topic_Prefix_Order + "s1", Order("o1", 1, new OrderDetailPo { execId = "e1", orderStatus = "E" }));
                MessageBus.Publish(server.Topic_Prefix_Order + "s1", Order("o3", 3, new OrderDetailPo { execId = "e3", orderStatus = "0" }));
                // A look-over push updates the cache and raises only UpdateLookOverOrder, so
                // updated ends up with o1 and o3 alone.
                MessageBus.Publish(server.LookOverTopic + "s1", Order("o1", 1, new OrderDetailPo { execId = "e1", orderStatus = "G", isConfirmOperation = 1 }));
            }
            finally
            {
                handler.UpdateOrder -= onUpdate;
                handler.UpdateLookOverOrder -= onLookOver;
            }

            Assert.Equal(new[] { "o1", "o3" }, updated.Select(o => o.id));
            Assert.Equal("E", updated[0].execOrders[0].orderStatus);
            Assert.Equal("G", lookedOver.Single().execOrders[0].orderStatus);
            Assert.Equal("G", handler.GetOrderByIdWithoutCopy("o1").execOrders[0].orderStatus);
            // o1 and o3 are cached; the look-over push added no third order.
            Assert.Equal(2, handler.GetAllOrder(false).Count);
        }

        [Fact]
        public void BridgeStateChangeUpdatesItsLegAndNotifies()
        {
            Load(Order("o1", 1, new OrderDetailPo { execId = "e1" }, new OrderDetailPo { execId = "e2" }));
            OrderPo updated = null;
            Action<OrderPo> onUpdate = o => updated = o;
            handler.UpdateOrder += onUpdate;
            try
            {
                // The state is applied to the leg matching execId e2, whose bridgeOrder was null
                // before, so one is created. bridgeState 1 is expected as 待回复, and bidState 2 as
                // 已确认.
                handler.ReviewProcessOrder(new BridgeReserveState { borderId = "b1", execId = "e2", bridgeState = 1, bidState = 2 });
            }
            finally
            {
                handler.UpdateOrder -= onUpdate;
            }

            var bridge = updated.execOrders.Single(d => d.execId == "e2").bridgeOrder;
            Assert.Equal(EBridgeState.待回复, bridge.bridgeStateEnum);
            Assert.Equal(ECDBridgeState.已确认, bridge.BidbridgeStateEnum);
            // The other leg of the same order is left without a bridge.
            Assert.Null(updated.execOrders.Single(d => d.execId == "e1").bridgeOrder);
        }

        [Fact]
        public void OtherBrokersBridgeOrdersComeAfterTheLoadForTheBridgeWindowOnly()
        {
            // The other brokers' orders come from a separate query that starts after Load.
            state.Serve("BrokerSvr", "queryOtherBridgeOrders", r => MsgHelper.Serializer(new OrderReplyPo { Code = "0000", datas = new List<OrderPo> { Order("x1", 5) } }));
            var loaded = new ManualResetEventSlim();
            Action onLoaded = () =>
            {
                // The event may fire with x1 still absent, for example on an earlier load, so only
                // a firing that shows x1 in the cache releases the wait.
                if (handler.GetAllOrder(true).Any(o => o.id == "x1"))
                {
                    loaded.Set();
                }
            };
            handler.LoadedOtherBridgeOrdersEvent += onLoaded;
            try
            {
                Load(Order("o1", 1));
                // The query finishes after Load returns, so the test waits up to five seconds for
                // it.
                Assert.True(loaded.Wait(5000));
            }
            finally
            {
                handler.LoadedOtherBridgeOrdersEvent -= onLoaded;
            }

            Assert.True(handler.LoadedOtherBridgeOrders);
            // Without true, only this broker's own orders are returned.
            Assert.Equal(new[] { "o1" }, handler.GetAllOrder(false).Select(o => o.id));
            Assert.Equal(new[] { "o1", "x1" }, handler.GetAllOrder(true).Select(o => o.id).OrderBy(i => i));
        }
    }
}
