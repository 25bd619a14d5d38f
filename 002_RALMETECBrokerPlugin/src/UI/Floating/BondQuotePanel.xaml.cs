/*
 * Shows a bond's full bid and ofr quote lists through the base panel's Show; a null price empties
 * both lists.
 */
using RALMETEC.Broker.Plugin.Model;

namespace RALMETEC.Broker.Plugin.UI.Floating
{
    /// <summary>
    /// 一只券的全部 bid/ofr 报价
    /// </summary>
    public partial class BondQuotePanel : PricePanel
    {
        public BondQuotePanel()
        {
            InitializeComponent();
        }

        protected override void ShowPrice(GoodsPricePo price)
        {
            Show(lbBid, price?.bid);
            Show(lbOfr, price?.ofr);
        }
    }
}
