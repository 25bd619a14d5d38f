/*
 * Shows one execution of an order and lets the current user act on it. RefreshForm copies
 * orderDetailPo into the text blocks and shows the confirm and reject buttons only when the status
 * awaits this user: "0" with the user as broker B, or "E" with the user as broker A. Confirm and
 * reject send the next status through RecordDetailDomain.sendOrder. Double-clicks on the trader A
 * area or settlement text raise OnDoubleClickChild first; trader A entry resizes the control and
 * reports the height change through OnChangeHeight.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.OrderFlow;
using RALMETEC.Broker.Plugin.UI.Settle;
using RALMETEC.Broker.Plugin.Utils;
using RALMETEC.Common.CRM;
using RALMETEC.Frame.Utils;

namespace RALMETEC.Broker.Plugin.UI
{
    /// <summary>
    /// 订单中的一笔成交：轮到本人时可确认或拒绝；无交易员A时双击可填写；发送把成交发给交易员
    /// </summary>
    public partial class RecordDetail : UserControl
    {
        /// <summary>
        /// 填写交易员A那一行的高度
        /// </summary>
        private const double TraderARowHeight = 24;

        public OrderPo orderPo { get; set; }
        public OrderDetailPo orderDetailPo { get; set; }

        public event Action SendMsg;
        /// <summary>
        /// 本控件处理了双击，所在的订单不再处理这次双击
        /// </summary>
        public event Action<bool> OnDoubleClickChild;
        /// <summary>
        /// 参数为新交易员A的 idbkey
        /// </summary>
        public event Action<string> OnChangeTraderA;
        public event Action<double> OnChangeHeight;

        public RecordDetail()
        {
            InitializeComponent();
        }

        public void Init()
        {
            // Base height before the optional trader A row adds its own height.
            Height = 70;
            RefreshForm();
        }

        public void RefreshForm()
        {
            var o = orderDetailPo;
            tbSeq.Text = o.ShowSeq;
            tbGoods.Text = OrderHelper.ShowCodeOrName(o) + " " + o.goodsShortName;
            // A preformatted price wins; otherwise the raw price, or empty when it is null.
            tbPrice.Text = string.IsNullOrEmpty(o.PriceFormat) ? o.price?.ToString() : o.PriceFormat;
            tbQty.Text = o.qty?.ToString();
            tbSettle.Text = OrderHelper.GetDisplaySettleForMain(o);
            tbStatus.Text = StatusName(o.orderStatus);
            tbBrokerA.Text = o.brokerNameA;
            tbTraderA.Text = o.TraderAInfo;
            tbBrokerB.Text = o.brokerNameB;
            tbTraderB.Text = o.TraderBInfo;
            btnConfirm.Visibility = btnReject.Visibility = IsMyTurnB() || IsMyTurnA() ? Visibility.Visible : Visibility.Collapsed;
            // Bold marks an execution whose brokerunread contains the current user.
            FontWeight = LocalEnv.UserInfo.IsContainsUserId(o.brokerunread) ? FontWeights.Bold : FontWeights.Normal;
        }

        public void setBtnVisible(Visibility visibility)
        {
            btnSend.Visibility = visibility;
        }

        /// <summary>
        /// 新意向待本人作为 BrokerB 确认
        /// </summary>
        private bool IsMyTurnB()
        {
            return "0".Equals(orderDetailPo.orderStatus) && LocalEnv.UserInfo.IsMyself(orderDetailPo.brokerIdB);
        }

        /// <summary>
        /// BrokerB 已确认，待本人作为 BrokerA 确认
        /// </summary>
        private bool IsMyTurnA()
        {
            return "E".Equals(orderDetailPo.orderStatus) && LocalEnv.UserInfo.IsMyself(orderDetailPo.brokerIdA);
        }

        private static string StatusName(string status)
        {
            // Maps a status code to the enum member whose char value equals it, e.g. a member
            // defined as 'E' gives its name for "E"; codes with no member are shown as they are.
            var name = Enum.GetValues(typeof(EOrderStatus)).Cast<EOrderStatus>().Where(s => ((char)s).ToString() == status).Select(s => s.ToString()).FirstOrDefault();
            return name ?? status;
        }

        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            // On B's turn confirm sends "E", which makes it A's turn; on A's turn it sends "G".
            RecordDetailDomain.sendOrder(orderDetailPo, IsMyTurnB() ? "E" : "G");
        }

        private void btnReject_Click(object sender, RoutedEventArgs e)
        {
            // Reject sends "F" on B's turn and "H" on A's turn.
            RecordDetailDomain.sendOrder(orderDetailPo, IsMyTurnB() ? "F" : "H");
        }

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            SendMsg?.Invoke();
        }

        /// <summary>
        /// 给对手方交易员发 QQ 消息，内容预填本笔成交
        /// </summary>
        private void btnQQ_Click(object sender, RoutedEventArgs e)
        {
            // The QQ text is the shown goods, price, quantity and settlement joined by spaces,
            // matching what the row displays.
            var win = new TransactionFlowGUI
            {
                Title = "发送QQ消息",
                Content = new SendQQUI { orderDetailPo = orderDetailPo, QQMsg = string.Join(" ", tbGoods.Text, tbPrice.Text, tbQty.Text, tbSettle.Text) },
                Width = 420,
                SizeToContent = SizeToContent.Height,
                Owner = Window.GetWindow(this),
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            win.ShowDialog();
        }

        private void bdTraderA_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double-click opens the entry row, and only while trader A is still empty.
            if (e.ClickCount == 2 && string.IsNullOrEmpty(orderDetailPo.TraderAInfo))
            {
                OnDoubleClickChild?.Invoke(true);
                ShowTraderARow(true);
                tbTraderAName.Focus();
            }
        }

        /// <summary>
        /// 双击结算方式打开交割方式窗口，确定后按变了的一侧修改结算类型
        /// </summary>
        private void tbSettle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount != 2)
            {
                return;
            }
            OnDoubleClickChild?.Invoke(true);
            var win = new SettleUIWin { Owner = Window.GetWindow(this) };
            win.SetValue(orderDetailPo);
            // The new settlement is written through OrderHelper.ChangeSettle with the parent
            // order's id, so orderPo must be set.
            win.OnSettyleChange += (s, settlement) => OrderHelper.ChangeSettle(orderPo.id, orderDetailPo, settlement);
            win.ShowDialog();
        }

        private void ShowTraderARow(bool show)
        {
            // Returns when already in the wanted state, so Height and the reported change apply
            // once per real toggle.
            if ((spTraderA.Visibility == Visibility.Visible) == show)
            {
                return;
            }
            spTraderA.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            tbTraderAMsg.Text = string.Empty;
            double change = show ? TraderARowHeight : -TraderARowHeight;
            // Showing adds 24 and hiding subtracts 24; the parent gets the same delta to resize
            // itself.
            Height += change;
            OnChangeHeight?.Invoke(change);
        }

        private void tbTraderAName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter submits like the button; the handler does not read its sender or
                // arguments.
                btnTraderA_Click(null, null);
            }
        }

        /// <summary>
        /// 按机构A与姓名在 CRM 中找到交易员后提交
        /// </summary>
        private void btnTraderA_Click(object sender, RoutedEventArgs e)
        {
            // Looks up by bank A's id and the trimmed name; when several contacts match, the first
            // row's idbkey is used.
            var dt = CRMDataHandler.Instance.GetContactByInstIdAndContactName(orderDetailPo.bankIdA, tbTraderAName.Text.Trim());
            if (dt.Rows.Count == 0)
            {
                tbTraderAMsg.Text = "机构中没有该交易员";
                return;
            }
            OnChangeTraderA?.Invoke(dt.Rows[0]["idbkey"].ToString());
            ShowTraderARow(false);
        }

        private void btnTraderACancel_Click(object sender, RoutedEventArgs e)
        {
            ShowTraderARow(false);
        }
    }
}
