/*
 * Reads the bond code, direction, price and volume from the form and sends one BondBranchQuote for
 * the logged-in user. The settlement term is the settlement button's caption, which SettlementUI
 * replaces when the user picks a new term. The reply is shown in tbMsg as success, the server's
 * message, or no response.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Model.Quote;
using RALMETEC.Broker.Plugin.UI;
using RALMETEC.Broker.Plugin.Utils;
using RALMETEC.Frame.Utils;

namespace RALMETEC.Broker.Plugin.Quote
{
    /// <summary>
    /// 经纪人报一条价格(债券、方向、价格、数量、结算方式)
    /// </summary>
    public partial class QuoteUI : UserControl
    {
        public QuoteUI()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 结算方式在结算方式窗口中选；不限为 "+1,明天+0"
        /// </summary>
        private void btnSettle_Click(object sender, RoutedEventArgs e)
        {
            string settle = btnSettle.Content.ToString();
            var win = new SettlementUI { Owner = Window.GetWindow(this) };
            // Terms naming a weekday (周) or a date with '.', and the literal 明天+1, count as
            // non-spot; for example '+1' is spot and '周三+1' is not.
            win.SettlementPo = new SettlementPo { Settle = settle, IsSpot = !settle.Contains("周") && !settle.Contains(".") && settle != "明天+1" };
            win.setValue();
            // If the window reports a null Settle, the caption keeps the term it had before.
            win.OnSettyleChange += po => btnSettle.Content = po.Settle ?? settle;
            win.ShowDialog();
        }

        private async void btnQuote_Click(object sender, RoutedEventArgs e)
        {
            decimal price, volume;
            // The quote is not sent unless the code is filled and both price and volume parse as
            // decimals under the current culture.
            if (string.IsNullOrWhiteSpace(tbGoodsCode.Text) || !decimal.TryParse(tbPrice.Text, out price) || !decimal.TryParse(tbVolume.Text, out volume))
            {
                tbMsg.Text = "请填写债券代码、价格与数量";
                return;
            }
            // direction is the caption of the selected item, or null when nothing is selected.
            var quote = new BondBranchQuote
            {
                brokerId = LocalEnv.UserInfo.UserId,
                goodsCode = tbGoodsCode.Text.Trim(),
                direction = (cbDirection.SelectedItem as ComboBoxItem)?.Content.ToString(),
                price = price,
                volume = volume,
                settlementType = btnSettle.Content.ToString()
            };
            // Sent off the UI thread; a null reply is shown as no response.
            var reply = await Task.Run(() => CalDateCEDASvr.Instance.RequestQuote(quote));
            tbMsg.Text = reply == null ? "服务无响应" : (reply.IsSuccess() ? "报价成功" : reply.Msg);
        }
    }
}
