/*
 * Base for the floating quote panels: it shows the latest cached price of the bond in GoodsPo and
 * turns a click on a quote row into a click-price call and, when the order rules allow, a manual
 * order. While loaded it listens to GoodsPricingHandler.OnNewPrice and, for pushes on its own
 * bond, queues reset, which hands the cached price to the subclass's ShowPrice. Show keeps the
 * quote list in each ListBox's Tag so ClickPrice can map the selected index back to a quote. IsFwd
 * switches the check mark, click type and order path between spot and forward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Model.Manual;
using RALMETEC.Broker.Plugin.OrderRule;
using RALMETEC.Broker.Plugin.UI.Manual;
using RALMETEC.Broker.Plugin.UI.Manual.Cache;
using RALMETEC.Broker.Plugin.Utils;

namespace RALMETEC.Broker.Plugin.UI.Floating
{
    /// <summary>
    /// 浮动价格窗口中的报价面板：显示 GoodsPo 这只券在 GoodsPricingHandler 中的最新价格，
    /// reset() 重取，显示期间该券每有新价格即刷新；点一行报价即点价并打开手动下单
    /// </summary>
    public abstract class PricePanel : UserControl
    {
        public GoodsPo GoodsPo { get; set; }

        /// <summary>
        /// 面板显示的是远期报价
        /// </summary>
        protected virtual bool IsFwd
        {
            get { return false; }
        }

        protected PricePanel()
        {
            // Removing before adding keeps a single handler when Loaded fires again for the same
            // control, so each push causes one refresh.
            Loaded += (s, e) =>
            {
                GoodsPricingHandler.Instance.OnNewPrice -= OnNewPrice;
                GoodsPricingHandler.Instance.OnNewPrice += OnNewPrice;
            };
            Unloaded += (s, e) => GoodsPricingHandler.Instance.OnNewPrice -= OnNewPrice;
        }

        private void OnNewPrice(GoodsPricePo price)
        {
            // Pushes for other bonds, or arriving before GoodsPo is set, are ignored; the refresh
            // is queued on the Dispatcher so it runs on the control's thread whichever thread
            // raised the event.
            if (GoodsPo != null && price.goodscode == GoodsPo.GoodsCode)
            {
                Dispatcher.BeginInvoke(new Action(reset));
            }
        }

        /// <summary>
        /// 价格未到时面板为空，价格到后由推送刷新
        /// </summary>
        public void reset()
        {
            ShowPrice(GoodsPo == null ? null : GoodsPricingHandler.Instance.GetNewPrice(GoodsPo.GoodsCode));
        }

        /// <summary>
        /// price 为 null 表示没有价格
        /// </summary>
        protected abstract void ShowPrice(GoodsPricePo price);

        /// <summary>
        /// 一侧报价的显示行：价格 结算方式，已点价的加 √(远期看 isFwdCheck)
        /// </summary>
        protected void Show(ListBox list, List<GoodsVolumePo> quotes)
        {
            var rows = new List<string>();
            if (quotes != null)
            {
                foreach (GoodsVolumePo quote in quotes)
                {
                    // A row is the price, two spaces, the settlement text, and a check mark when
                    // this side's flag is set; e.g. price 2.35, settlement text S and a set flag
                    // give "2.35  S  √".
                    rows.Add(quote.price + "  " + quote.SettlementDisplay + ((IsFwd ? quote.isFwdCheck : quote.isCheck) ? "  √" : ""));
                }
            }
            // Tag holds the same list the rows were built from, in the same order, so row i is
            // quotes[i] when clicked; a null list leaves an empty list box and a null Tag.
            list.Tag = quotes;
            list.ItemsSource = rows;
        }

        protected void BidRow_Click(object sender, MouseButtonEventArgs e)
        {
            ClickPrice((ListBox)sender, true);
        }

        protected void OfrRow_Click(object sender, MouseButtonEventArgs e)
        {
            ClickPrice((ListBox)sender, false);
        }

        /// <summary>
        /// 以点的报价点价(RALMETECHandler.OnClickPrice)，该侧有点过价的报价时经 OrderRuleHandler 打开手动下单：
        /// 现券带点过价的现券报价，远期带点过价的远期报价；点 bid 为出给(GVN)
        /// </summary>
        private void ClickPrice(ListBox list, bool isGVN)
        {
            var quotes = list.Tag as List<GoodsVolumePo>;
            // A click before any price was shown, or without a selected row, does nothing.
            if (quotes == null || list.SelectedIndex < 0)
            {
                return;
            }
            RALMETECHandler.Instance.OnClickPrice(IsFwd ? ClickPriceType.Fwd : ClickPriceType.Fix, quotes[list.SelectedIndex], false);
            // Every quote on the clicked side is wrapped for the order-rule check, not only the
            // selected one.
            var volumeDatas = quotes.Select(q => new VolumeData { Vo = q }).ToList();
            if (OrderRuleHandler.IsSpotOrFwd(volumeDatas, IsFwd))
            {
                if (IsFwd)
                {
                    // For forwards only the quotes whose FwdId is marked clicked in
                    // ClickPriceCacheImpl go to the order window.
                    var clicked = quotes.Where(q => ClickPriceCacheImpl.Instance.GetStatusById(q.goodCode, q.FwdId)).ToList();
                    OrderRuleHandler.ClickUnderlineFwdOrder(Window.GetWindow(this), clicked, GoodsPo, isGVN);
                }
                else
                {
                    OrderRuleHandler.ClickUnderlineOrder(Window.GetWindow(this), volumeDatas, GoodsPo, isGVN, false);
                }
            }
            // Rebuilds the rows from the handler's current price after the click.
            reset();
        }
    }
}
