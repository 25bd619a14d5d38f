using System;
using System.Collections.Generic;
using System.Windows.Controls;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Utils;

namespace RALMETEC.Broker.Plugin.UI.Floating
{
    /// <summary>
    /// 浮动价格窗口中的报价面板：显示 GoodsPo 这只券在 GoodsPricingHandler 中的最新价格，
    /// reset() 重取，显示期间该券每有新价格即刷新
    /// </summary>
    public abstract class PricePanel : UserControl
    {
        public GoodsPo GoodsPo { get; set; }

        protected PricePanel()
        {
            Loaded += (s, e) =>
            {
                GoodsPricingHandler.Instance.OnNewPrice -= OnNewPrice;
                GoodsPricingHandler.Instance.OnNewPrice += OnNewPrice;
            };
            Unloaded += (s, e) => GoodsPricingHandler.Instance.OnNewPrice -= OnNewPrice;
        }

        private void OnNewPrice(GoodsPricePo price)
        {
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
        protected static List<string> Rows(List<GoodsVolumePo> quotes, bool isFwd)
        {
            var rows = new List<string>();
            if (quotes != null)
            {
                foreach (GoodsVolumePo quote in quotes)
                {
                    rows.Add(quote.price + "  " + quote.SettlementDisplay + ((isFwd ? quote.isFwdCheck : quote.isCheck) ? "  √" : ""));
                }
            }
            return rows;
        }
    }
}
