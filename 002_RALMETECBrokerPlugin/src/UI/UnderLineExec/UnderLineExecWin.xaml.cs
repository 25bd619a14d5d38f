/*
 * Pasted-trade window: btnAnalysis_Click splits the text into non-empty lines, lets
 * CreditUnderlineExecRule fill a fresh OrderDetailPo and shows it in ucExec, and btnExec_Click
 * places that same object as a one-item order, closing the window on success.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Utils;

namespace RALMETEC.Broker.Plugin.UI.UnderLineExec
{
    /// <summary>
    /// 线下执行：把粘贴的成交文本解析为一笔成交，确认后下单
    /// </summary>
    public partial class UnderLineExecWin : Window
    {
        private OrderDetailPo order;

        public UnderLineExecWin()
        {
            InitializeComponent();
        }

        private void btnAnalysis_Click(object sender, RoutedEventArgs e)
        {
            // Splitting on both CR and LF with RemoveEmptyEntries treats Windows line ends as
            // single breaks and drops blank lines.
            var lines = tbText.Text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            order = new OrderDetailPo();
            CreditUnderlineExecRule.Instance.Analysis(0, order, lines);
            // Copies the parsed price into PriceFormat for display; it stays null when no price
            // was found.
            order.PriceFormat = order.price?.ToString();
            ucExec.orderDetailPo = order;
            ucExec.RefreshUI();
            tbMsg.Text = string.IsNullOrEmpty(order.goodsCode) ? "未识别出债券" : string.Empty;
        }

        private async void btnExec_Click(object sender, RoutedEventArgs e)
        {
            // A new parse replaces order, so the order placed is always the latest parse.
            if (order == null || string.IsNullOrEmpty(order.goodsCode))
            {
                tbMsg.Text = "请先解析出债券";
                return;
            }
            var request = new PlaceOrderRequestPo { execOrders = new List<OrderDetailPo> { order } };
            var reply = await Task.Run(() => BrokerCEDAServer.Instance.PlaceOrder(request));
            if (reply != null && reply.IsSuccess())
            {
                Close();
            }
            else
            {
                tbMsg.Text = reply == null ? "服务无响应" : reply.Msg;
            }
        }
    }
}
