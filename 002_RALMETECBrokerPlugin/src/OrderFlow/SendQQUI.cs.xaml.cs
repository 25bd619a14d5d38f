/*
 * Lets the user review and send a chat message about an order. Callers set orderDetailPo and QQMsg
 * before the control loads, because the Loaded handler copies them into the text boxes only once.
 * A blank message is rejected with a modal warning. Otherwise the message is queued locally
 * through QQMsgHandler when LocalEnv.ConfInfo.UISendQQ is set, or posted to BrokerCEDAServer, and
 * the hosting window closes on success.
 */
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Utils;
using RALMETEC.Frame.UI;
using RALMETEC.Frame.Utils;
using System.Windows;
using System.Windows.Controls;

namespace RALMETEC.Broker.Plugin.OrderFlow
{
    /// <summary>
    /// SendQQUI.xaml 的交互逻辑
    /// </summary>
    public partial class SendQQUI : UserControl
    {
        public SendQQUI()
        {
            InitializeComponent();
        }

        public OrderDetailPo orderDetailPo { get; set; }

        public string QQMsg { get; set; }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Without an order, the counterparty box stays as it is, but the message is still
            // copied.
            if (orderDetailPo != null)
            {
                tbrTraderB.Text = orderDetailPo.TraderBInfo;
            }
            tbQQMsg.Text = QQMsg;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // If the control is not hosted in a window, this does nothing.
            Window w = Window.GetWindow(this);
            if (w != null)
            {
                w.Close();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Button_Click(null, null);
        }

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            // Clears earlier failure text so a retry starts blank.
            tbMsg.Text = "";
            if (string.IsNullOrWhiteSpace(tbQQMsg.Text))
            {
                SysWarnGUI warn = new SysWarnGUI();
                Window w = Window.GetWindow(this);
                if (w != null)
                {
                    warn.Owner = w;
                }
                warn.tbTitle.Text = "错误提示";
                warn.tbMsg.Text = "发送消息不能为空，请修改";
                warn.ShowDialog();
                return;
            }
            if (LocalEnv.ConfInfo.UISendQQ)
            {
                QQMsgHandler.Instance.AddMsg(new QQMsg { Num = orderDetailPo.inf2, MsgInfo = tbQQMsg.Text });
                Button_Click(null, null);
                return;
            }

            var request = new SendQQMsgRequestPo();
            request.bankAgentCode = orderDetailPo.bankAgentIdB;
            request.inf1 = tbQQMsg.Text;
            var p = BrokerCEDAServer.Instance.SendQQ(request);
            // A null reply counts as no response, so the window stays open for a retry.
            if (p == null)
            {
                tbMsg.Text = "发送失败,服务无响应，请重试！";
            }
            else
            {
                Button_Click(null, null);
            }
        }
    }
}
