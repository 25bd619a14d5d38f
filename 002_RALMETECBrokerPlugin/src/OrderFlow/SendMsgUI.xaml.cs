/*
 * Builds one editable row for each deal of orderPo whose delflag is empty, and keeps each row's
 * OrderDetailPo in details. Rows write amount and price edits straight into their detail, so Send
 * posts exactly what the user typed, under the order's id. A successful reply raises
 * MsgSendSuccess and closes the hosting window. A failed reply shows the server's message, or a
 * no-response text when there is no reply.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Utils;

namespace RALMETEC.Broker.Plugin.OrderFlow
{
    /// <summary>
    /// 把一笔订单的成交(未删除的)发给交易员，发送前可改成交价与成交量
    /// </summary>
    public partial class SendMsgUI : UserControl
    {
        /// <summary>
        /// Filled on first load; its count is what stops a repeated Loaded from adding the rows
        /// twice.
        /// </summary>
        private readonly List<OrderDetailPo> details = new List<OrderDetailPo>();

        public OrderPo orderPo { get; set; }

        public event Action MsgSendSuccess;

        public SendMsgUI()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control is re-shown. A non-empty list means the rows
            // already exist, and without orderPo there is nothing to list.
            if (details.Count > 0 || orderPo == null)
            {
                return;
            }
            foreach (var po in orderPo.execOrders)
            {
                if (!string.IsNullOrEmpty(po.delflag))
                {
                    continue;
                }
                // A deal without a settle display text gets one computed for the main view.
                var detail = po.CopyToEx();
                if (string.IsNullOrEmpty(detail.SettleDisplay))
                {
                    detail.SettleDisplay = OrderHelper.GetDisplaySettleForMain(detail);
                }
                var row = new SendMsgDetailUI { orderDetailPo = detail };
                // quoteqty becomes the row's upper bound for the amount; with no quoteqty, the row
                // keeps its own default.
                if (detail.quoteqty.HasValue)
                {
                    row.MaxAmount = detail.quoteqty.Value;
                }
                row.AmountChanged += amount => detail.qty = amount;
                row.PriceChanged += price => detail.price = price;
                details.Add(detail);
                spDetails.Children.Add(row);
            }
        }

        private async void btnSend_Click(object sender, RoutedEventArgs e)
        {
            var request = new SendMsgRequestPo { id = orderPo.id, execOrders = details };
            // The server call runs off the UI thread, and the await resumes on the UI thread
            // before tbMsg is touched.
            var reply = await Task.Run(() => BrokerCEDAServer.Instance.SendMsg(request));
            if (reply != null && reply.IsSuccess())
            {
                MsgSendSuccess?.Invoke();
                // Reuses the cancel handler to close whatever window hosts this control.
                btnCancel_Click(null, null);
            }
            else
            {
                tbMsg.Text = reply == null ? "发送失败,服务无响应，请重试！" : reply.Msg;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this)?.Close();
        }
    }
}
