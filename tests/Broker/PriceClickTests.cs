using System;
using System.Linq;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Model.Manual;
using RALMETEC.Broker.Plugin.UI.Manual.Cache;
using RALMETEC.Broker.Plugin.Utils;
using Xunit;

namespace RALMETEC.Tests.Broker
{
    /// <summary>A click on a price row: the quote is marked clicked and its side may open the manual order.</summary>
    [Collection("bus")]
    public class PriceClickTests
    {
        [Fact]
        public void AClickedQuoteLetsItsSideOpenTheManualOrder()
        {
            _ = GoodsPricingHandler.Instance; // the price handler takes the clicks
            string code = "C" + Guid.NewGuid().ToString("N");
            var spot = new GoodsVolumePo { goodCode = code, id = "s1", FwdId = "f1" };
            var fwd = new GoodsVolumePo { goodCode = code, id = "s2", FwdId = "f2" };

            RALMETECHandler.Instance.OnClickPrice(ClickPriceType.Fwd, null, false);
            RALMETECHandler.Instance.OnClickPrice(ClickPriceType.Fix, spot, false);
            RALMETECHandler.Instance.OnClickPrice(ClickPriceType.Fwd, fwd, false);

            Assert.Equal((true, false, false, true), (spot.isCheck, spot.isFwdCheck, fwd.isCheck, fwd.isFwdCheck));
            // The order rules read the clicks from the cache: a spot quote by id, a forward one by FwdId.
            Assert.Equal(new[] { true, false, false, true }, new[] { "s1", "f1", "s2", "f2" }.Select(id => ClickPriceCacheImpl.Instance.GetStatusById(code, id)));
        }
    }
}
