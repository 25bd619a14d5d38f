/*
 * Displays one order detail as a row of text blocks. RefreshUI copies the bound orderDetailPo's
 * code, price, quantity, settlement, side and both counterparties into the named controls, and
 * picks styles and brushes from resources. RefreshPrice changes only the price text and marshals
 * onto the UI thread, while RefreshUI does not marshal and so must be called on it. Setting
 * orderDetailPo changes nothing on screen until RefreshUI runs.
 */
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Utils;
using RALMETEC.Frame.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RALMETEC.Broker.Plugin.UI.UnderLineExec
{
    /// <summary>
    /// UnderLineExecUI.xaml 的交互逻辑
    /// </summary>
    public partial class UnderLineExecUI : UserControl
    {
        public int Index;

        public OrderDetailPo orderDetailPo { get; set; }


        public UnderLineExecUI()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 刷新
        /// </summary>
        /// <param name="price">行情价格</param>
        public void RefreshPrice(string price)
        {
            // Invoke blocks the calling thread until the UI thread has set the text. A later
            // RefreshUI overwrites this value with the order's own PriceFormat.
            this.Dispatcher.Invoke(() =>
            {
                tbPrice.Text = price;
            }); 
        }
        public void RefreshUI()
        {
            // With no order bound, nothing is cleared, so the controls keep whatever they showed
            // before.
            if (orderDetailPo != null)
            {
                tbBondCode.Text = OrderHelper.ShowCodeOrName(orderDetailPo);
                tbPrice.Text = orderDetailPo.PriceFormat;
                tbAmount.Text = orderDetailPo.qty.ToString() ?? "";
                tbSettle.Text = OrderHelper.GetDisplaySettle(orderDetailPo);

                if (!string.IsNullOrWhiteSpace(orderDetailPo.bankCodeA))
                {
                    tbTraderAInfo.Text = orderDetailPo.TraderAInfo;
                }
                else
                {
                    tbTraderAInfo.Text = string.Empty;
                }

                tbBrokerAName.Text = orderDetailPo.brokerNameA;

                // The broker label gets one style when the current user is that broker and another
                // otherwise. FindResource throws if the key cannot be found.
                if (LocalEnv.UserInfo.IsMyself(orderDetailPo.brokerIdA))
                {
                    tbBrokerA.Style = (Style)this.FindResource("UnDoBrokerLableStyle");
                }
                else
                {
                    tbBrokerA.Style = (Style)this.FindResource("OToDoBrokerLableStyle");
                }

                tbSide.Text = orderDetailPo.IsGVN ? "出给" : "买入";
                if (orderDetailPo.IsGVN)
                {
                    tbSide.Foreground = (Brush)this.FindResource("scbBidPrice");
                }
                else
                {
                    tbSide.Foreground = (Brush)this.FindResource("scbOfferPrice");
                }
                // Side B shows trader info when either its bank code or its agent name is set,
                // whereas side A needs the bank code.
                if (!string.IsNullOrWhiteSpace(orderDetailPo.bankCodeB)
                    || !string.IsNullOrWhiteSpace(orderDetailPo.bankAgentNameB))
                {
                    tbTraderBInfo.Text = orderDetailPo.TraderBInfo;
                }
                else
                {
                    tbTraderBInfo.Text = string.Empty;
                }

                tbBrokerBName.Text = orderDetailPo.brokerNameB;

                if (LocalEnv.UserInfo.IsMyself(orderDetailPo.brokerIdB))
                {
                    tbBrokerB.Style = (Style)this.FindResource("UnDoBrokerLableStyle");
                }
                else
                {
                    tbBrokerB.Style = (Style)this.FindResource("OToDoBrokerLableStyle");
                }
            }
        }

    }
}
