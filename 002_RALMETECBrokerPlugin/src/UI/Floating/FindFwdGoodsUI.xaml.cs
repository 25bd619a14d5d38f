using RALMETEC.Broker.Plugin.Model;

namespace RALMETEC.Broker.Plugin.UI.Floating
{
    /// <summary>
    /// 一只券的远期报价(bidFwd/ofrFwd)
    /// </summary>
    public partial class FindFwdGoodsUI : PricePanel
    {
        public FindFwdGoodsUI()
        {
            InitializeComponent();
        }

        protected override void ShowPrice(GoodsPricePo price)
        {
            lbBid.ItemsSource = Rows(price?.bidFwd, true);
            lbOfr.ItemsSource = Rows(price?.ofrFwd, true);
        }
    }
}
