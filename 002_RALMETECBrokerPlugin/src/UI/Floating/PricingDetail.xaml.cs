/*
 * Quote panel listing either the full bid and ofr quotes or, with OnlyShowSpot, only bidSpot and
 * ofrSpot; a null price empties both lists. OnlyShowSpot is read at each ShowPrice, so a change
 * applies from the next reset.
 */
using RALMETEC.Broker.Plugin.Model;

namespace RALMETEC.Broker.Plugin.UI.Floating
{
    /// <summary>
    /// 一只券的 bid/ofr 报价；OnlyShowSpot 时只显示现券报价(bidSpot/ofrSpot)
    /// </summary>
    public partial class PricingDetail : PricePanel
    {
        /// <summary>
        /// 所在窗口为浮动(远期)价格窗口
        /// </summary>
        public bool ISFwdWind { get; set; }

        public bool OnlyShowSpot { get; set; }

        public PricingDetail()
        {
            InitializeComponent();
        }

        protected override void ShowPrice(GoodsPricePo price)
        {
            Show(lbBid, price == null ? null : (OnlyShowSpot ? price.bidSpot : price.bid));
            Show(lbOfr, price == null ? null : (OnlyShowSpot ? price.ofrSpot : price.ofr));
        }
    }
}
