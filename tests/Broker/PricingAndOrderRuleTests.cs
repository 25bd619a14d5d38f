/*
 * Tests the manual-mode price handler and the order rules over the message bus. Prices are
 * published on the broker price topic for one bond code, and the handler picks them up once a
 * first request has subscribed. The click cache then decides which quotes stay marked as clicked.
 * Each test makes a fresh code from a GUID, so the prices and clicks cached by the shared
 * singletons in other tests cannot match it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Ats.Foundation.Message;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.OrderRule;
using RALMETEC.Broker.Plugin.UI.Manual;
using RALMETEC.Broker.Plugin.UI.Manual.Cache;
using RALMETEC.Broker.Plugin.Utils;
using Xunit;

namespace RALMETEC.Tests.Broker
{
    [Collection("bus")]
    public class PricingAndOrderRuleTests : IDisposable
    {
        /// <summary>
        /// The handler and the click cache are singletons shared by every test; the "bus"
        /// collection keeps xUnit from running these tests in parallel with the others that use
        /// them.
        /// </summary>
        private readonly GoodsPricingHandler handler = GoodsPricingHandler.Instance;
        private readonly ClickPriceCacheImpl clicks = ClickPriceCacheImpl.Instance;
        /// <summary>
        /// Field initializers run before the constructor, so this captures the global system
        /// parameter before manual mode replaces it, and Dispose puts the earlier one back.
        /// </summary>
        private readonly SharedState state = new SharedState();

        public PricingAndOrderRuleTests()
        {
            // This replaces the whole global parameter object, not just PriceShow, for as long as
            // the test runs.
            SystemParamHandler.GlobSystemParameter = new SystemParameter { PriceShow = "2" }; // manual mode
        }

        public void Dispose()
        {
            state.Dispose();
        }

        /// <summary>A price whose bid quotes (id, price) each have a forward entry of the same id; the server sends every list.</summary>
        private static GoodsPricePo Price(string code, params (string id, decimal price)[] bid)
        {
            // A quote ("q1", 100m) becomes a bid quote with id q1, FwdId q1F, price 100 and
            // settlement "+1", plus a forward quote with id q1 at 101. The other lists are empty
            // rather than null.
            return new GoodsPricePo
            {
                goodscode = code,
                bid = bid.Select(q => new GoodsVolumePo { id = q.id, FwdId = q.id + "F", price = q.price, SettlementDisplay = "+1" }).ToList(),
                ofr = new List<GoodsVolumePo>(),
                bidFwd = bid.Select(q => new GoodsVolumePo { id = q.id, price = q.price + 1 }).ToList(),
                bidSpot = new List<GoodsVolumePo>(),
                ofrSpot = new List<GoodsVolumePo>(),
                ofrFwd = new List<GoodsVolumePo>()
            };
        }

        private static void Push(GoodsPricePo price)
        {
            // The topic is the broker price prefix followed by the bond code, so each code has its
            // own topic.
            MessageBus.Publish(BrokerCEDAServer.Instance.Topic_Prefix_BorkerPrice + price.goodscode, price);
        }

        /// <summary>The server holds this price; the first ask subscribes to its topic in the background.</summary>
        private GoodsPricePo FirstPrice(GoodsPricePo price)
        {
            // The price is published before the handler subscribes; the wait below depends on the
            // later subscription still receiving it.
            Push(price);
            using (var arrived = new ManualResetEventSlim())
            {
                // Prices for other codes raise the same event, so only this code's price releases
                // the wait.
                Action<GoodsPricePo> onPrice = p => { if (p.goodscode == price.goodscode) arrived.Set(); };
                handler.OnNewPrice += onPrice;
                // The first request finds no cached price, returns null and starts the background
                // subscription.
                Assert.Null(handler.GetNewPrice(price.goodscode));
                // The test fails if the price has not arrived within 5 s.
                Assert.True(arrived.Wait(5000));
                // Unhooked before the event is disposed, so later prices do not call Set on a
                // disposed event.
                handler.OnNewPrice -= onPrice;
            }
            // The returned object is the handler's cached price at this moment; later pushes can
            // replace it.
            return handler.GetNewPrice(price.goodscode);
        }

        [Fact]
        public void KeepsTheNewestPushedPrice()
        {
            string code = "P" + Guid.NewGuid().ToString("N");
            // The click is recorded before any price exists, so the first price has to take its
            // isCheck from the cache.
            clicks.AddOrUpdateStatus(code, "q1", true);

            GoodsPricePo first = FirstPrice(Price(code, ("q1", 100m)));
            Push(Price(code, ("q1", 99.5m)));

            // The first price object keeps the click and is stamped with its code, while the
            // handler's current price is the newer one at 99.5.
            Assert.True(first.bid.Single().isCheck);
            Assert.Equal(code, first.bid.Single().goodCode);
            Assert.Equal(99.5m, handler.GetNewPrice(code).bid.Single().price);
        }

        [Fact]
        public void APushWithoutForwardOrSpotListsStillReplacesThePrice()
        {
            string code = "P" + Guid.NewGuid().ToString("N");
            FirstPrice(Price(code, ("q1", 100m)));
            GoodsPricePo next = Price(code, ("q1", 99.5m));
            // The chained assignment nulls both bidFwd and bidSpot, so the push lacks those two
            // lists.
            next.bidFwd = next.bidSpot = null;
            Push(next);

            Assert.Equal(99.5m, handler.GetNewPrice(code).bid.Single().price);
        }

        [Fact]
        public void ANewPriceOrSettlementMakesAQuoteClickableAgain()
        {
            string code = "P" + Guid.NewGuid().ToString("N");
            // The clicks cover bid ids q1, q2 and q3, the forward id q1F, and an id that appears
            // in no price.
            foreach (string id in new[] { "q1", "q1F", "q2", "q3", "gone" })
            {
                clicks.AddOrUpdateStatus(code, id, true);
            }
            FirstPrice(Price(code, ("q1", 100m), ("q2", 101m), ("q3", 102m)));

            // Compared with the first price, q1's price moves from 100 to 100.5, q2's settlement
            // changes below, and q3 stays unchanged.
            GoodsPricePo next = Price(code, ("q1", 100.5m), ("q2", 101m), ("q3", 102m));
            // Only q2's settlement changes, from "+1" to "+0"; its price stays the same.
            next.bid[1].SettlementDisplay = "+0";
            Push(next);
            GoodsPricePo price = handler.GetNewPrice(code);

            // q1 (new price) and q2 (new settlement) lose their clicks and q3 keeps its click,
            // both in the bid list and in the forward list.
            Assert.Equal(new[] { false, false, true }, price.bid.Select(q => q.isCheck));
            Assert.Equal(new[] { false, false, true }, price.bidFwd.Select(q => q.isCheck));
            Assert.All(price.bidFwd, q => Assert.Equal(code, q.goodCode));
            // The cache drops q1's forward id with it, keeps q3, and drops "gone" because it is in
            // no quote of the new price.
            Assert.False(clicks.GetStatusById(code, "q1F"));
            Assert.True(clicks.GetStatusById(code, "q3"));
            Assert.False(clicks.GetStatusById(code, "gone"));
        }

        /// <summary>
        /// Each case gives the row's id and FwdId. The expected forward result comes from looking
        /// up FwdId in the click cache, and the spot result from looking up id.
        /// </summary>
        [Theory]
        [InlineData("s1", "f1", false, true)]  // only the spot quote was clicked
        [InlineData("s2", "f2", true, false)]  // only the forward quote
        [InlineData("s3", "f3", false, false)] // clicked under another bond only
        public void OrderRulesLookUpSpotByIdAndForwardByFwdId(string id, string fwdId, bool fwd, bool spot)
        {
            string code = "R" + Guid.NewGuid().ToString("N");
            clicks.AddOrUpdateStatus(code, "s1", true);
            clicks.AddOrUpdateStatus(code, "f2", true);
            // The same ids are clicked under a different code, so the s3/f3 case shows that a
            // lookup only matches clicks under the row's own goodCode.
            clicks.AddOrUpdateStatus("X" + code, "s3", true);
            clicks.AddOrUpdateStatus("X" + code, "f3", true);
            // The first row has no Vo, so the rules must get past it to reach the quote row.
            var rows = new List<VolumeData> { new VolumeData(), new VolumeData { Vo = new GoodsVolumePo { goodCode = code, id = id, FwdId = fwdId } } };

            Assert.Equal(fwd, OrderRuleHandler.IsCheckPrice(rows));
            Assert.Equal(fwd, OrderRuleHandler.IsSpotOrFwd(rows, true));
            Assert.Equal(spot, OrderRuleHandler.IsSpotOrFwd(rows, false));
        }
    }
}
