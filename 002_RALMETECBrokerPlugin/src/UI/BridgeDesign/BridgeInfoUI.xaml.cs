/*
 * Shows one bridge record in read-only text boxes and turns an order id typed by the user into add
 * or reserve events for the hosting code. Init copies the record's fields into the boxes, maps the
 * channel value to one of two labels, and uses the configuration to size grid column 8 and show or
 * hide the reserve button. Each button raises its event only when the order id box is non-empty,
 * then clears the box. Pressing Return in that box acts like the add button.
 */
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Common;
using RALMETEC.Frame.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RALMETEC.Broker.Plugin.UI.BridgeDesign
{
    /// <summary>
    /// BridgeInfoUI.xaml 的交互逻辑
    /// </summary>
    public partial class BridgeInfoUI : UserControl
    {
        /// <summary>
        /// 当前中介
        /// </summary>
        public UserBridge CurrentBridge;

        public BridgeInfoUI()
        {
            InitializeComponent();
        }

        public void Init(UserBridge bridge)
        {
            this.CurrentBridge = bridge;

            // On null, only the stored reference changes, so the boxes keep whatever an earlier
            // call put in them.
            if (bridge != null)
            {
                this.tbInst.Text = bridge.bankName;
                this.tbContact.Text = bridge.bankAgentName;
                this.tbContactType.Text = bridge.contactType;
                this.tbCost.Text = bridge.feeBankAgentName;
                this.tbSendTo.Text = bridge.sendto;
                this.tbRemarks.Text = bridge.remark;

                // An empty channel leaves tbWay unchanged, but an unrecognised one clears it.
                if (!string.IsNullOrEmpty(bridge.channel))
                {
                    if (EChannel.对话.EqualsToValue(bridge.channel))
                    {
                        this.tbWay.Text = EChannel.对话.ToString();
                    }
                    else if (EChannel.请求.EqualsToValue(bridge.channel))
                    {
                        this.tbWay.Text = EChannel.请求.ToString();
                    }
                    else
                    {
                        this.tbWay.Text = string.Empty;
                    }
                }

                if (LocalEnv.ConfInfo.IsShowReserveButton)
                {
                    // Column 8 must exist in xt_gd, or this indexer throws.
                    this.xt_gd.ColumnDefinitions[8].Width = new GridLength(100);
                    this.btnDrawUp.Visibility = Visibility.Visible;
                }
                else
                {
                    this.xt_gd.ColumnDefinitions[8].Width = new GridLength(50);
                    this.btnDrawUp.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void btnDrawUp_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(this.tbOrderId.Text))
            {
                // Whitespace-only text still counts as non-empty here and is passed on untrimmed.
                this.OnReserveBridge?.Invoke(this.tbOrderId.Text);
            }

            // The box is cleared even when nothing was raised, including when no handler is
            // attached.
            this.tbOrderId.Text = string.Empty;
        }

        public event Action<string> OnReserveBridge;

        public event Action<string> OnAddBridge;

        private void btnAddBridge_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(this.tbOrderId.Text))
            {
                this.OnAddBridge?.Invoke(this.tbOrderId.Text);
            }

            this.tbOrderId.Text = string.Empty;
        }

        private void tbOrderId_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {

        }

        private void tbOrderId_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {

        }

        private void tbOrderId_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Null sender and args are fine because the add handler reads neither.
                this.btnAddBridge_Click(null, null);
            }
        }
    }
}
