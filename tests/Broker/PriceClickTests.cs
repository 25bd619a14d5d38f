using System;
using System.Collections.Generic;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Model.Manual;
using RALMETEC.Broker.Plugin.OrderRule;
using RALMETEC.Broker.Plugin.UI.Manual;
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
            Assert.NotNull(GoodsPricingHandler.Instance); // the price handler takes the clicks
            string code = "C" + Guid.NewGuid().ToString("N");
            var spot = new GoodsVolumePo { goodCode = code, id = "s1", FwdId = "f1" };
            var fwd = new GoodsVolumePo { goodCode = code, id = "s2", FwdId = "f2" };
            var rows = new List<VolumeData> { new VolumeData { Vo = spot }, new VolumeData { Vo = fwd } };

            RALMETECHandler.Instance.OnClickPrice(ClickPriceType.Fwd, null, false);
            Assert.False(OrderRuleHandler.IsSpotOrFwd(rows, false) || OrderRuleHandler.IsSpotOrFwd(rows, true));

            RALMETECHandler.Instance.OnClickPrice(ClickPriceType.Fix, spot, false);
            Assert.True(spot.isCheck);
            Assert.True(OrderRuleHandler.IsSpotOrFwd(rows, false));
            Assert.False(OrderRuleHandler.IsSpotOrFwd(rows, true));

            RALMETECHandler.Instance.OnClickPrice(ClickPriceType.Fwd, fwd, false);
            Assert.True(fwd.isFwdCheck);
            Assert.False(fwd.isCheck);
            Assert.True(OrderRuleHandler.IsSpotOrFwd(rows, true));
        }
    }
}
