/*
 * Panel variant for forward quotes: IsFwd is true, so the base panel marks rows by isFwdCheck and
 * sends clicks down the forward order path; it lists bidFwd and ofrFwd.
 */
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

        protected override bool IsFwd
        {
            get { return true; }
        }

        protected override void ShowPrice(GoodsPricePo price)
        {
            Show(lbBid, price?.bidFwd);
            Show(lbOfr, price?.ofrFwd);
        }
    }
}
