using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using RALMETEC.Broker.Plugin.Model.Quote;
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

        private async void btnQuote_Click(object sender, RoutedEventArgs e)
        {
            decimal price, volume;
            if (string.IsNullOrWhiteSpace(tbGoodsCode.Text) || !decimal.TryParse(tbPrice.Text, out price) || !decimal.TryParse(tbVolume.Text, out volume))
            {
                tbMsg.Text = "请填写债券代码、价格与数量";
                return;
            }
            var quote = new BondBranchQuote
            {
                brokerId = LocalEnv.UserInfo.UserId,
                goodsCode = tbGoodsCode.Text.Trim(),
                direction = (cbDirection.SelectedItem as ComboBoxItem)?.Content.ToString(),
                price = price,
                volume = volume,
                settlementType = (cbSettle.SelectedItem as ComboBoxItem)?.Content.ToString()
            };
            var reply = await Task.Run(() => CalDateCEDASvr.Instance.RequestQuote(quote));
            tbMsg.Text = reply == null ? "服务无响应" : (reply.IsSuccess() ? "报价成功" : reply.Msg);
        }
    }
}
